// Stand-in for the game engine (not the engine): the frames, scenes, time and input that the player program drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public static class Engine {
    class Routine {
      public MonoBehaviour owner;
      public IEnumerator steps;
      public float until;
      public int frame;
    }

    public static List<GameObject> objects = new List<GameObject>();
    public static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
    internal static bool building;
    internal static int loadedLevel;
    internal static int pendingLevel = -1;
    static List<Routine> routines = new List<Routine>();
    static float fixedTimeLeft;
    static int frameCount;

    // A fresh engine: no objects, scenes, saved data or time.
    public static void Reset() {
      Unload(objects.ToList());
      scenes.Clear();
      Resources.prefabs.Clear();
      PlayerPrefs.values.Clear();
      Vectrosity.VectorLine.lines.Clear();
      Store.bought.Clear();
      Random.generator = new System.Random(0);
      Time.time = Time.realtimeSinceStartup = fixedTimeLeft = 0f;
      Time.timeScale = 1f;
    }

    // One frame of 1/60 s of real time.
    public static void Frame() {
      frameCount++;
      Time.realtimeSinceStartup += 1f / 60f;
      Time.time += Time.timeScale / 60f;
      fixedTimeLeft += Time.timeScale / 60f;
      foreach (var behaviour in Live<Behaviour>()) {
        if (behaviour.awoken && behaviour.enabled && !behaviour.started) {
          behaviour.started = true;
          Call(behaviour, "Start");
        }
      }
      while (fixedTimeLeft >= Time.fixedDeltaTime) {
        fixedTimeLeft -= Time.fixedDeltaTime;
        Each("FixedUpdate");
        foreach (var body in Live<Rigidbody2D>()) {
          body.Step(Time.fixedDeltaTime);
        }
      }
      Each("Update");
      foreach (var routine in routines.ToList()) {
        if (routine.owner.destroyed || !routine.owner.gameObject.activeInHierarchy) {
          routines.Remove(routine);
        } else if (routine.frame < frameCount && Time.time >= routine.until) {
          Step(routine);
        }
      }
      Each("LateUpdate");
      Input.down = Input.up = false;
      if (pendingLevel >= 0) {
        Load(pendingLevel);
      }
    }

    // The old scene's objects, but those kept, are destroyed; the new scene is built and wakes.
    public static void Load(int level) {
      pendingLevel = -1;
      Unload(objects.Where(g => !g.kept).ToList());
      loadedLevel = level;
      var count = objects.Count;
      building = true;
      scenes[level].Value();
      building = false;
      Wake(objects.Skip(count).ToList());
    }

    internal static void Unload(List<GameObject> old) {
      foreach (var component in old.SelectMany(g => g.components)) {
        Call(component, "OnDestroy");
      }
      foreach (var gameObject in old) {
        gameObject.destroyed = true;
        gameObject.components.ForEach(c => c.destroyed = true);
        objects.Remove(gameObject);
      }
    }

    internal static void Add(GameObject copy) {
      var all = Tree(copy).ToList();
      objects.AddRange(all);
      Wake(all);
    }

    static void Wake(List<GameObject> all) {
      all.ForEach(g => g.live = true);
      foreach (var gameObject in all.Where(g => g.activeInHierarchy && !g.destroyed)) {
        foreach (var behaviour in gameObject.components.OfType<Behaviour>().Where(b => !b.awoken && b.enabled).ToList()) {
          Enable(behaviour);
        }
      }
    }

    internal static IEnumerable<GameObject> Tree(GameObject root) {
      return new[] { root }.Concat(root.transform.children.SelectMany(c => Tree(c.gameObject)));
    }

    internal static void Toggle(GameObject gameObject, bool on) {
      foreach (var behaviour in gameObject.components.OfType<Behaviour>().Where(b => b.enabled).ToList()) {
        if (on) {
          Enable(behaviour);
        } else {
          Call(behaviour, "OnDisable");
        }
      }
      foreach (var child in gameObject.transform.children.Where(c => c.gameObject.active)) {
        Toggle(child.gameObject, on);
      }
    }

    internal static void Enable(Behaviour behaviour) {
      if (!behaviour.awoken) {
        behaviour.awoken = true;
        Call(behaviour, "Awake");
      }
      Call(behaviour, "OnEnable");
    }

    // The components of type T on active objects of the loaded scene, each checked as it is reached.
    internal static IEnumerable<T> Live<T>() where T : Component {
      return objects.ToList().SelectMany(g => g.components.OfType<T>()).ToList()
        .Where(c => !c.destroyed && c.gameObject.activeInHierarchy);
    }

    static void Each(string name) {
      foreach (var behaviour in Live<Behaviour>()) {
        if (behaviour.awoken && behaviour.enabled && behaviour.started) {
          Call(behaviour, name);
        }
      }
    }

    // Calls a life-cycle method by name, as the engine does.
    internal static void Call(Component component, string name) {
      MethodInfo method = null;
      for (var type = component.GetType(); method == null && type != typeof(Component); type = type.BaseType) {
        method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
      }
      if (method != null) {
        method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
      }
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps) {
      var routine = new Routine { owner = owner, steps = steps };
      routines.Add(routine);
      Step(routine);
    }

    static void Step(Routine routine) {
      routine.frame = frameCount;
      if (!routine.steps.MoveNext()) {
        routines.Remove(routine);
        return;
      }
      var wait = routine.steps.Current as WaitForSeconds;
      routine.until = wait == null ? 0f : Time.time + wait.seconds;
    }
  }

  public static class Application {
    public static int loadedLevel {
      get { return Engine.loadedLevel; }
    }

    public static string loadedLevelName {
      get { return Engine.scenes[Engine.loadedLevel].Key; }
    }

    public static int levelCount {
      get { return Engine.scenes.Count; }
    }

    // Takes effect at the end of the frame.
    public static void LoadLevel(int level) {
      Engine.pendingLevel = level;
    }
  }

  public static class Resources {
    public static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

    public static Object Load(string name) {
      // An unknown name throws KeyNotFoundException here, where Unity's Resources.Load returns
      // null.
      return prefabs[name];
    }
  }

  public static class Time {
    public static float time;
    public static float fixedDeltaTime = 0.02f;
    public static float timeScale = 1f;
    public static float realtimeSinceStartup;
  }

  public static class Input {
    public static Vector3 mousePosition;
    public static bool down;
    public static bool up;

    /// <summary>
    /// The button number is ignored, so every button reads the same flag, while Unity tracks left,
    /// right and middle separately.
    /// </summary>
    public static bool GetMouseButtonDown(int button) {
      return down;
    }

    /// <summary>
    /// Every button number reads the same release flag here, unlike Unity.
    /// </summary>
    public static bool GetMouseButtonUp(int button) {
      return up;
    }
  }

  public static class Screen {
    /// <summary>
    /// A fixed 450 × 800 screen, where Unity reports the real window or device size.
    /// </summary>
    public static int width = 450;
    public static int height = 800;
  }

  // An orthographic camera showing 5 units above and below its position.
  public class Camera : Behaviour {
    public float orthographicSize = 5f;

    /// <summary>
    /// Takes any camera found, where Unity's Camera.main returns the first enabled camera tagged
    /// MainCamera.
    /// </summary>
    public static Camera main {
      get { return Object.FindObjectOfType<Camera>(); }
    }

    public Vector3 ScreenToWorldPoint(Vector3 point) {
      var unitsPerPixel = 2f * orthographicSize / Screen.height;
      return new Vector3((point.x - Screen.width / 2f) * unitsPerPixel + transform.position.x, (point.y - Screen.height / 2f) * unitsPerPixel + transform.position.y, point.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 point) {
      var pixelsPerUnit = Screen.height / (2f * orthographicSize);
      return new Vector3((point.x - transform.position.x) * pixelsPerUnit + Screen.width / 2f, (point.y - transform.position.y) * pixelsPerUnit + Screen.height / 2f, point.z);
    }
  }
}
