// Stand-in for the game engine (not the engine): physics, sound, rendering, logging and saved data, as far as the scripts use them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Rigidbody2D : Component {
    public float mass = 1f;
    public Vector2 velocity;
    Vector2 force;

    public Vector2 position {
      get { return transform.position; }
      set { transform.position = value; }
    }

    public void AddForce(Vector2 force) {
      this.force += force;
    }

    // Velocity first, then position, as Launcher's preview integrates.
    internal void Step(float deltaTime) {
      velocity += force / mass * deltaTime;
      position += velocity * deltaTime;
      force = new Vector2(0f, 0f);
    }
  }

  public class Collider2D : Behaviour {
    internal virtual bool Holds(Vector2 point) {
      return false;
    }
  }

  public class CircleCollider2D : Collider2D {
    public float radius = 0.5f;

    internal override bool Holds(Vector2 point) {
      return ((Vector2)transform.position - point).magnitude <= radius * transform.localScale.x;
    }
  }

  public static class Physics2D {
    // The last added active collider that holds the point.
    public static Collider2D OverlapPoint(Vector2 point) {
      return Engine.Live<Collider2D>().LastOrDefault(c => c.enabled && c.Holds(point));
    }
  }

  public class AudioClip : Object {
    public float length;
  }

  // Plays no sound: a clip is playing for its length of real time.
  public class AudioSource : Component {
    public AudioClip clip;
    public float pitch = 1f;
    float startTime = float.MinValue;

    public bool isPlaying {
      get { return clip != null && Time.realtimeSinceStartup - startTime < clip.length; }
    }

    public void Play() {
      startTime = Time.realtimeSinceStartup;
      Debug.Log("Music: " + clip.name);
    }

    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
      Debug.Log("Sound: " + clip.name);
    }
  }

  public class Texture : Object {
  }

  public class TextMesh : Component {
    public string text;
  }

  public class SpriteRenderer : Component {
    public Color color = Color.white;
  }

  public static class Debug {
    public static void Log(object message) {
      System.Console.WriteLine(message);
    }
  }

  // Saved data, kept in memory as the device keeps it: text that each getter reads as its type.
  public static class PlayerPrefs {
    public static SortedDictionary<string, string> values = new SortedDictionary<string, string>();

    public static int GetInt(string key, int defaultValue) {
      int value;
      return values.ContainsKey(key) && int.TryParse(values[key], out value) ? value : defaultValue;
    }

    public static float GetFloat(string key, float defaultValue) {
      float value;
      return values.ContainsKey(key) && float.TryParse(values[key], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static string GetString(string key, string defaultValue) {
      return values.ContainsKey(key) ? values[key] : defaultValue;
    }

    public static void SetInt(string key, int value) {
      values[key] = value.ToString();
    }

    public static void SetString(string key, string value) {
      values[key] = value;
    }
  }
}
