using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The black holes of the loaded scene; each adds itself when it wakes.
/// </summary>
public class BlackHoleManager : MonoBehaviour {

  public List<BlackHole> blackHoles = new List<BlackHole>();

  private static BlackHoleManager _instance;
  public static BlackHoleManager instance {
    get {
      if (_instance == null) {
        _instance = GameObject.FindObjectOfType<BlackHoleManager>();
      }

      return _instance;
    }
  }
}
