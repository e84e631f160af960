// Stand-in for the game engine (not the engine): the vector, colour and number types that the scripts use.
namespace UnityEngine {
  public struct Vector2 {
    public float x;
    public float y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public float magnitude {
      get { return Mathf.Sqrt(x * x + y * y); }
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
    /// <summary>
    /// Compares exactly, as Vector3's == does too, unlike Unity, where == also counts vectors a
    /// tiny distance apart as equal.
    /// </summary>
    public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
    public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

    public override string ToString() { return string.Format("({0:F2}, {1:F2})", x, y); }
  }

  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public static readonly Vector3 zero = new Vector3(0f, 0f, 0f);

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public float magnitude {
      get { return Mathf.Sqrt(x * x + y * y + z * z); }
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

    /// <summary>
    /// Prints only x and y, unlike Unity, whose Vector3 text also shows z.
    /// </summary>
    public override string ToString() { return string.Format("({0:F2}, {1:F2})", x, y); }
  }

  public struct Color {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color white {
      get { return new Color(1f, 1f, 1f, 1f); }
    }

    public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

    public override string ToString() { return string.Format("RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a); }
  }

  public struct Color32 {
    public byte r;
    public byte g;
    public byte b;
    public byte a;

    public Color32(byte r, byte g, byte b, byte a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static implicit operator Color32(Color c) {
      // Channels outside 0 to 1 are not clamped before the byte cast, unlike Unity, which clamps
      // each one first.
      return new Color32((byte)Mathf.Round(c.r * 255f), (byte)Mathf.Round(c.g * 255f), (byte)Mathf.Round(c.b * 255f), (byte)Mathf.Round(c.a * 255f));
    }
  }

  public static class Mathf {
    public const float PI = (float)System.Math.PI;

    public static float Abs(float f) { return System.Math.Abs(f); }
    public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
    public static float Exp(float f) { return (float)System.Math.Exp(f); }
    public static float Round(float f) { return (float)System.Math.Round(f); }
    public static float Atan2(float y, float x) { return (float)System.Math.Atan2(y, x); }
    public static int Max(int a, int b) { return System.Math.Max(a, b); }

    public static float Lerp(float a, float b, float t) {
      return a + (b - a) * System.Math.Clamp(t, 0f, 1f);
    }
  }

  // Seeded once per fresh engine, so a run is repeatable.
  public static class Random {
    internal static System.Random generator = new System.Random(0);

    public static float value {
      get { return (float)generator.NextDouble(); }
    }

    public static int Range(int min, int max) {
      return generator.Next(min, max);
    }
  }
}
