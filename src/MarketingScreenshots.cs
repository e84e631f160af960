/*
 * Sets up a bare scene for captures by hiding the background, HUD and level, turning collisions
 * off and trajectories on.
 */
using UnityEngine;

public class MarketingScreenshots : MonoBehaviour {

  public GameObject background;
  public GameObject hud;
  public GameObject level;
  public Launcher launcher;

  void Start() {
    background.SetActive(false);
    hud.SetActive(false);
    level.SetActive(false);

    // These run in Start, after ModeManager's Awake has reset both flags, so these values win.
    ModeManager.instance.collisions = false;
    ModeManager.instance.trajectory = true;

    // Replaces the launcher's colour list with six fixed colours.
    launcher.colors = new Color[]{
        new Color32(230, 76, 60, 255),
        new Color32(110, 196, 147, 255),
        new Color32(222, 107, 169, 255),
        new Color32(244, 208, 62, 255),
        new Color32(57, 183, 234, 255),
        new Color32(230, 86, 122, 255),
      };
  }
}
