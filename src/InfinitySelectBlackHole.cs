/*
 * Loads the last scene in the build order when the button is clicked.
 */
using UnityEngine;

public class InfinitySelectBlackHole : MonoBehaviour {
	public UnityEngine.UI.Button button;
	
	void Start () {
		button.onClick.AddListener(OnClick);
	}
	
	public void OnClick() {
		Application.LoadLevel(Application.levelCount - 1);
	}
}
