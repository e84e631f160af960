// Stand-in for the game engine (not the engine): objects, components and the life cycle that the scripts rely on.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Object {
    internal bool destroyed;

    public virtual string name { get; set; }

    // As in the engine, a destroyed object equals null.
    public static bool operator ==(Object a, Object b) {
      return ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
    }

    public static bool operator !=(Object a, Object b) {
      return !(a == b);
    }

    static bool IsNull(Object o) {
      return ReferenceEquals(o, null) || o.destroyed;
    }

    // Copies a GameObject with its children and components; references inside the copy point at the copy.
    public static Object Instantiate(Object original) {
      // Only a GameObject or Component can be copied here, and any other Object fails the cast.
      // Unity can instantiate any Object.
      var source = original as GameObject ?? ((Component)original).gameObject;
      var copies = new Dictionary<Object, Object>();
      var copy = Clone(source, copies);
      foreach (var clone in copies.Values) {
        for (var type = clone.GetType(); type != typeof(Object); type = type.BaseType) {
          foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)) {
            Object target;
            if (field.GetValue(clone) is Object value && copies.TryGetValue(value, out target)) {
              field.SetValue(clone, target);
            }
          }
        }
      }
      copy.name = source.name + "(Clone)";
      Engine.Add(copy);
      return copies[original];
    }

    static GameObject Clone(GameObject source, Dictionary<Object, Object> copies) {
      var copy = (GameObject)source.MemberwiseClone();
      copies[source] = copy;
      copy.components = source.components.Select(c => (Component)(copies[c] = (Object)c.MemberwiseClone())).ToList();
      copy.transform = (Transform)copies[source.transform];
      copy.transform.children = source.transform.children.Select(c => Clone(c.gameObject, copies).transform).ToList();
      return copy;
    }

    public static void Destroy(Object obj) {
      // A Component fails this cast, unlike Unity, where Destroy on a component removes just that
      // component.
      Engine.Unload(Engine.Tree((GameObject)obj).ToList());
    }

    public static void DontDestroyOnLoad(Object target) {
      (target as GameObject ?? ((Component)target).gameObject).kept = true;
    }

    public static T FindObjectOfType<T>() where T : Component {
      return Engine.Live<T>().FirstOrDefault();
    }
  }

  public sealed class GameObject : Object {
    internal List<Component> components = new List<Component>();
    internal bool active = true;
    internal bool live;
    internal bool kept;

    public int layer;
    public Transform transform;

    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      if (Engine.building) {
        Engine.objects.Add(this);
      }
    }

    public bool activeSelf {
      get { return active; }
    }

    public bool activeInHierarchy {
      get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value) {
      if (active == value) {
        return;
      }
      var before = activeInHierarchy;
      active = value;
      if (live && before != activeInHierarchy) {
        Engine.Toggle(this, value);
      }
    }

    public T AddComponent<T>() where T : Component, new() {
      var component = new T();
      component.gameObject = this;
      component.transform = transform ?? (component as Transform);
      components.Add(component);
      return component;
    }

    public T GetComponent<T>() {
      return components.OfType<T>().FirstOrDefault();
    }

    public T[] GetComponents<T>() {
      return components.OfType<T>().ToArray();
    }
  }

  public class Component : Object {
    public GameObject gameObject;
    public Transform transform;

    public override string name {
      get { return gameObject.name; }
      set { gameObject.name = value; }
    }

    public T GetComponent<T>() {
      return gameObject.GetComponent<T>();
    }
  }

  public class Transform : Component {
    internal List<Transform> children = new List<Transform>();
    Transform parentTransform;

    public Vector3 position;
    public Vector3 localScale = new Vector3(1f, 1f, 1f);

    public Transform parent {
      get { return parentTransform; }
      set {
        parentTransform = value;
        // Null throws here, while Unity moves the transform to the scene root. The old parent also
        // keeps this child in its list, which Unity would drop.
        value.children.Add(this);
      }
    }
  }

  public class Behaviour : Component {
    internal bool awoken;
    internal bool started;
    bool isEnabled = true;

    public bool enabled {
      get { return isEnabled; }
      set {
        if (isEnabled == value) {
          return;
        }
        isEnabled = value;
        if (gameObject.live && gameObject.activeInHierarchy) {
          if (value) {
            Engine.Enable(this);
          } else {
            Engine.Call(this, "OnDisable");
          }
        }
      }
    }
  }

  public class MonoBehaviour : Behaviour {
    public void StartCoroutine(System.Collections.IEnumerator routine) {
      Engine.StartCoroutine(this, routine);
    }
  }

  public sealed class WaitForSeconds {
    internal float seconds;

    public WaitForSeconds(float seconds) {
      this.seconds = seconds;
    }
  }
}
