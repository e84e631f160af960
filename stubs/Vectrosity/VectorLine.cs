// Stand-in for Vectrosity, the line-drawing library: draws nothing; it keeps each live line with the points and colours of its last Draw.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {
  public enum LineType { Continuous }

  public enum Joins { Weld }

  public class VectorLine {
    public static List<VectorLine> lines = new List<VectorLine>();

    public string name;
    public List<Vector2> points2;
    public float textureScale;
    public float textureOffset;
    public List<Vector2> drawnPoints = new List<Vector2>();
    public List<Color32> colors = new List<Color32>();

    /// <summary>
    /// Texture and width are ignored here, while Vectrosity uses them to draw the line.
    /// </summary>
    public VectorLine(string name, List<Vector2> points, Texture texture, float width) {
      this.name = name;
      points2 = points;
      lines.Add(this);
    }

    public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins) : this(name, points, texture, width) {
    }

    public void SetColor(Color color) {
      colors = new List<Color32> { color };
    }

    public void SetColors(List<Color32> colors) {
      this.colors = colors;
    }

    public void Draw() {
      drawnPoints = new List<Vector2>(points2);
    }

    public static void Destroy(ref VectorLine line) {
      lines.Remove(line);
      line = null;
    }

    public static void SetCanvasCamera(Camera camera) {
    }
  }
}
