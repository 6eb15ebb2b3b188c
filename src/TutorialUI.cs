/*
 * Shows one tutorial box at a time. ShowTutorial sets its text, guide and vertical offset and
 * leaves it transparent. Update repositions it each frame and makes it visible. CompleteTutorial
 * fades it out once, then hides it and calls back.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialUI : MonoBehaviour {
  public Text Text;
  public CanvasGroup Canvas;
  public Image Guide;
  public Animator GuideAnimator;
  public RectTransform Box;
  public RectTransform BG;

  private TutorialData _data;
  private bool _hasBoxPos = false;
  private Vector3 _boxPos;
  private float _storedYPosScale;
  private bool _isFadingOut = false;

  public void ShowTutorial(TutorialData data) {
    // The box's first local position is cached and used as the base for every offset, so repeated
    // tutorials do not add up their shifts.
    if (!_hasBoxPos) {
      _hasBoxPos = true;
      _boxPos = Box.localPosition;
    }

    Vector3 boxPos = _boxPos;

    // A fade still running from the previous tutorial is ended, so it neither hides this one nor
    // calls back.
    StopAllCoroutines();
    _isFadingOut = false;
    gameObject.SetActive(true);

    Text.text = Localization.Get(InputHelper.IsUsingGamepad && !string.IsNullOrEmpty(data.ControllerText)
        ? data.ControllerText : data.Text);

    _storedYPosScale = InputHelper.IsUsingGamepad ? data.PositionScaleYController : data.PositionScaleY;

    // Example: a box 200 high with scale 1 moves +100 in y, and a negative scale moves it the
    // other way.
    boxPos.y += Mathf.Abs(Box.sizeDelta.y) * 0.5f * _storedYPosScale;

    Text.alignment = data.LeftAlign ? TextAnchor.UpperLeft : TextAnchor.UpperCenter;
    _data = data;

    Canvas.alpha = 0;
    Box.localPosition = boxPos;

    Guide.gameObject.SetActive(data.ShowGuide);
    if (data.ShowGuide) {
      GuideAnimator.SetBool(data.GuideAnimTrigger, true);
    }
  }

  void PositionTutorial() {
    Vector3 boxPos = _boxPos;
    bool isLandscape = Screen.width > Screen.height;

    boxPos.y += Mathf.Abs(Box.sizeDelta.y) * 0.5f * _storedYPosScale;
    if (!isLandscape) {
      const float PortraitAspect = 10.0f / 7.0f;
      float totalHeight = Mathf.Abs(Box.sizeDelta.y) + BG.sizeDelta.y;
      // Portrait adds (10/7 - 1) / 2 = 3/14 of the combined height. For example, a combined height
      // of 280 gives 60, scaled the same way.
      float portraitHalfOffset = (totalHeight * PortraitAspect - totalHeight) * 0.5f;
      boxPos.y += portraitHalfOffset * _storedYPosScale;
    }

    Box.localPosition = boxPos;

    // Alpha goes from 0 to 1 only here, so a new tutorial stays hidden until it has been placed.
    // The fade-out is not undone, because Update skips this while fading.
    if (Canvas.alpha == 0) Canvas.alpha = 1;
  }

  public void CompleteTutorial(Action OnFinished) {
    if (gameObject.activeSelf && !_isFadingOut) {
      StartCoroutine(FadeOut(OnFinished));
    }
  }

  private IEnumerator FadeOut(Action OnFinished) {
    _isFadingOut = true;
    GameTimer timer = new GameTimer(0.5f);
    while (!timer.Expired) {
      yield return null;
      Canvas.alpha = 1 - timer.ElapsedFraction;
    }

    yield return new WaitForSeconds(0.5f);

    if (_data.ShowGuide && !string.IsNullOrEmpty(_data.GuideAnimTrigger)) {
      GuideAnimator.SetBool(_data.GuideAnimTrigger, false);
    }

    _isFadingOut = false;
    gameObject.SetActive(false);

    if (OnFinished != null) OnFinished();
  }

  void Update() {
    if (gameObject.activeSelf && !_isFadingOut) {
      PositionTutorial();
    }
  }
}
