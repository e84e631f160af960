/*
 * Shows a button that opens the ad SDK's more-apps page. It appears only on level 0, only after
 * the first completed level, and only when such content is available.
 */
using ChartboostSDK;
using UnityEngine;
using UnityEngine.UI;

public class MoreButton : MonoBehaviour {

  public Image moreImage;
  public Button button;

  void Start() {
    button.onClick.AddListener(OnClick);
  }

  void Update() {
    float alpha = 1.0f;
    bool interactable = true;

    int moreAppsSeen = PlayerPrefs.GetInt("MoreAppsSeen", 0);
    // The button pulses until it is first clicked, then stays fully opaque.
    if (moreAppsSeen == 0) {
      float ratio = Mathf.Abs(((Time.time % 1.0f) - 0.5f) * 2.0f);
      alpha = Mathf.Lerp(0.5f, 1.0f, ratio); 
    }

    int checkpoint = PlayerPrefs.GetInt("Checkpoint", 0);

    // Any of these hides and disables the button, including every level above 0.
    if ((AssetManager.instance.loadedLevel == 0 && checkpoint < 1) ||
        (AssetManager.instance.loadedLevel > 0) ||
        (!Chartboost.hasMoreApps(CBLocation.HomeScreen))) {
      alpha = 0.0f;
      interactable = false;
    }
    Color color = moreImage.color;
    color.a = alpha;
    moreImage.color = color;
    button.interactable = interactable;
  }

  public void OnClick() {
    Chartboost.showMoreApps(CBLocation.HomeScreen);
    PlayerPrefs.SetInt("MoreAppsSeen", 1);
  }
}
