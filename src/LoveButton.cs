/*
 * Runs the button that opens the ConvertUser overlay. It pulses until the player has seen the
 * overlay, then dims, and it stays hidden until enough levels are completed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoveButton : MonoBehaviour {

  public Image loveImage;
  public Button button;

  void Start() {
    button.onClick.AddListener(OnClick);
  }

  void Update() {
    float alpha = 1.0f;
    bool interactable = true;
    int convertUserSeen = PlayerPrefs.GetInt("ConvertUserSeen", 0);
    if (convertUserSeen > 0) {
      alpha = 0.33f;
    } else {
      // ratio runs from 1 to 0 and back to 1 each second; at t = 0.25 it is 0.5, which gives alpha
      // 0.75.
      float ratio = Mathf.Abs(((Time.time % 1.0f) - 0.5f) * 2.0f);
      alpha = Mathf.Lerp(0.5f, 1.0f, ratio); 
    }

    int checkpoint = PlayerPrefs.GetInt("Checkpoint", 0);
    int minCheckpoint = PlayerPrefs.GetInt("MinCheckpointShowLoveButton", 3);

    // Inside a level the checkpoint must reach MinCheckpointShowLoveButton (default 3); on level 0
    // one completed level is enough.
    if ((AssetManager.instance.loadedLevel > 0 && checkpoint < minCheckpoint) ||
        (AssetManager.instance.loadedLevel == 0 && checkpoint < 1)) {
      alpha = 0.0f;
      interactable = false;
    }
    Color color = loveImage.color;
    color.a = alpha;
    loveImage.color = color;
    button.interactable = interactable;
  }

  public void OnClick() {
    ConvertUserManager.instance.Show();
  }
}
