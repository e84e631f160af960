/*
 * Gives the loaded level's index and name, the level count and level loading straight from
 * Application. instance looks up the scene's AssetManager on first use and keeps it once found.
 */
using UnityEngine;

/// <summary>
/// The game's level list, answered from the engine's build list.
/// </summary>
public class AssetManager : MonoBehaviour {

  public int loadedLevel {
    get { return Application.loadedLevel; }
  }

  public string loadedLevelName {
    get { return Application.loadedLevelName; }
  }

  public int levelCount {
    get { return Application.levelCount; }
  }

  public void LoadLevel(int level) {
    Application.LoadLevel(level);
  }

  private static AssetManager _instance;
  public static AssetManager instance {
    get {
      if (_instance == null) {
        _instance = GameObject.FindObjectOfType<AssetManager>();
      }

      return _instance;
    }
  }
}
