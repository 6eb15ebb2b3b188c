/*
 * Modal confirm/cancel box. Show fills the texts, stores both callbacks and starts the box
 * transparent. Update fades it in and fits its width to the canvas each frame. Either button
 * handler hides the popup first and then runs its own callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopupUI : MonoBehaviour {

  public Text Text;
  public Text ConfirmText;
  public Text CancelText;
  public float MaxWidth = 615;

  private Action _onConfirm;
  private Action _onCancel;

  public Image Background;
  public Button CancelButton;
  public Button ConfirmButton;

  public CanvasGroup CanvasGroup;

  private Button _previouslySelectedButton;

  public void Show(string message, string confirmText, string cancelText,
      Action onConfirm, Action onCancel) {
    gameObject.SetActive(true);

    Text.text = message;
    ConfirmText.text = Localization.Get(confirmText);
    CancelText.text = Localization.Get(cancelText);

    _onConfirm = onConfirm;
    _onCancel = onCancel;

    CanvasGroup.alpha = 0;
    // With a gamepad, the current selection is remembered so that Hide can restore it, and Cancel
    // starts selected.
    if (InputHelper.IsUsingGamepad) {
      GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
      _previouslySelectedButton = currentSelectedGameObject != null ? currentSelectedGameObject.GetComponent<Button>() : null;
      CancelButton.Select();
    }
  }

  public void Hide() {
    _onCancel = null;
    _onConfirm = null;
    gameObject.SetActive(false);
    if (_previouslySelectedButton != null) {
      _previouslySelectedButton.Select();
      _previouslySelectedButton = null;
    }
  }

  public void OnConfirm() {
    // Copied before Hide, which clears the field, so a callback that opens a new popup keeps that
    // popup's own callbacks.
    Action onConfirm = _onConfirm;
    Hide();
    if (onConfirm != null) {
      onConfirm();
    }
  }

  public void OnCancel() {
    Action onCancel = _onCancel;
    Hide();
    if (onCancel != null) {
      onCancel();
    }
  }

  void Update() {
    // Alpha rises by 5 per second of unscaled time, so the fade takes 0.2 s even when the time
    // scale is zero.
    CanvasGroup.alpha = Mathf.MoveTowards(CanvasGroup.alpha, 1.0f, Time.unscaledDeltaTime * 5.0f);
    Vector2 size = Background.rectTransform.sizeDelta;
    RectTransform gameUICanvasRectTransform = GameUI.Instance.Canvas.GetComponent<RectTransform>();
    float parentWidth = gameUICanvasRectTransform.sizeDelta.x;
    float parentScale = transform.parent.localScale.x;
    // Example: a canvas width of 800 under a parent scale of 2 gives min(615, 400) = 400.
    size.x = Mathf.Min(MaxWidth, parentWidth / parentScale);
    Background.rectTransform.sizeDelta = size;
  }
}
