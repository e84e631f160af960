// Stand-in for the game engine's UI (not the engine): buttons and graphics that draw nothing.
using System;

namespace UnityEngine.UI {
  public class Button : Behaviour {
    public class ButtonClickedEvent {
      Action listeners;

      public void AddListener(Action listener) {
        listeners += listener;
      }

      public void Invoke() {
        listeners?.Invoke();
      }
    }

    public ButtonClickedEvent onClick = new ButtonClickedEvent();
    public bool interactable = true;
  }

  public class Graphic : Behaviour {
    public Color color = Color.white;
    public float shownAlpha = 1f;

    public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
      shownAlpha = alpha;
    }

    // Enabling the graphic again shows it fully.
    protected void OnEnable() {
      shownAlpha = 1f;
    }
  }

  public class Image : Graphic {
  }

  public class Text : Graphic {
    public string text;
  }
}
