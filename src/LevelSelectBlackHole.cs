/*
 * Draws one level entry on the level-select screen and loads that level on click, setting its
 * alpha, clickability and gravity each frame from the saved checkpoint.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectBlackHole : MonoBehaviour {

  public TextMesh levelText;
  public SpriteRenderer spriteRenderer;
  public Button button;
  public AddGravity addGravity;
  public int level;

  void Start() {
    button.onClick.AddListener(OnClick);
  }

  void LateUpdate() {
    levelText.text = level.ToString();

    float gravitationalConstant = 1.0f;
    float textAlpha = 1.0f;
    bool interactable = true;
    int checkpoint = PlayerPrefs.GetInt("Checkpoint", 0);
    // With checkpoint 3, levels up to 4 stay clickable and level 5 is dimmed and disabled. Gravity
    // stays on only for levels up to 3, the ones already completed.
    if (checkpoint + 1 < level) {
      textAlpha = 0.3f;
      interactable = false;
    }
    if (checkpoint < level) {
      gravitationalConstant = 0.0f;
    }
    Color color = spriteRenderer.color;
    color.a = textAlpha;
    spriteRenderer.color = color;
    button.interactable = interactable;
    addGravity.gravity.gravitationalConstant = gravitationalConstant;
  }

  public void OnClick() {
    AssetManager.instance.LoadLevel(level);
  }
}
