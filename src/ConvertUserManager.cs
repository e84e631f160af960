using UnityEngine;

/// <summary>
/// Shows the convert-user screen once after enough levels, unless the player donated or has seen it.
/// </summary>
public class ConvertUserManager : MonoBehaviour {

  public GameObject convertUser;

  public bool IsShowing() {
    return convertUser.activeSelf;
  }

  public void Show() {
    convertUser.SetActive(true);
    PlayerPrefs.SetInt("ConvertUserSeen", 1);
  }

  public void SetNumEvents(int numEvents) {
    int minEvents = PlayerPrefs.GetInt("MinEventsShowConvertUser", 3);
    if (numEvents >= minEvents && !Donated() && PlayerPrefs.GetInt("ConvertUserSeen", 0) == 0) {
      Show();
    }
  }

  public bool Donated() {
    return Store.IsBought("Donation");
  }

  private static ConvertUserManager _instance;
  public static ConvertUserManager instance {
    get {
      if (_instance == null) {
        _instance = GameObject.FindObjectOfType<ConvertUserManager>();
      }

      return _instance;
    }
  }
}
