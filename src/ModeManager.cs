/*
 * Holds two scene-wide flags that other scripts read and write through a lazily found instance.
 */
using UnityEngine;

public class ModeManager : MonoBehaviour {

  public bool collisions;
  public bool trajectory;

  /// <summary>
  /// Each scene starts with collisions on and trajectories off.
  /// </summary>
  public void Awake() {
    collisions = true;
    trajectory = false;
  }

  private static ModeManager _instance;
  public static ModeManager instance {
    get {
      if (_instance == null) {
        _instance = GameObject.FindObjectOfType<ModeManager>();
      }

      return _instance;
    }
  }
}
