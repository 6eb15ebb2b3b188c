/*
 * Animates two panels onto and off the screen in sequence, one vertically and one horizontally.
 * StartSliding sets the direction and starts the SlidePanels coroutine unless a slide is already
 * running. A running coroutine reads _slideOn again at each phase, so a later call changes the
 * phases still to come. UpdateFade, when set, holds the sequence until it reports true. The canvas
 * is shown only while SetActive(true) and a visible slide are both in effect.
 */
using System.Collections;
using UnityEngine;

public class SlidingPanels : MonoBehaviour {
  public RectTransform VertPanel;
  public RectTransform HorizPanel;
  public GameObject Canvas;

  public float VertPanelStartY = 1000.0f;
  public float VertPanelEndY = -37.0f;
  public float VertPanelExitY = -1000.0f;

  public float HorizPanelStartX = -380.0f;
  public float HorizPanelEndX = -44.0f;
  public float HorizPanelExitX = 270.0f;

  public float VertPanelAnimTime = 0.4f;
  public float HorizPanelAnimTime = 0.4f;

  public bool SlideHorizPanelOnFirst = false;

  public bool IsSliding { get { return _isSliding; } }

  public delegate bool UpdateFadeDelegate();
  public UpdateFadeDelegate UpdateFade;

  public delegate void OnFinishedSlideOffDelegate();
  public OnFinishedSlideOffDelegate OnFinishedSlideOff;

  public delegate void OnFinishedSlideOnDelegate();
  public OnFinishedSlideOnDelegate OnFinishedSlideOn;

  private bool _slideOn;
  private bool _isSliding = false;
  private bool _active = false;
  private bool _visible = false;

  private void Awake() {
    Canvas.SetActive(false);
  }

  public void SetActive(bool active) {
    _active = active;
    Canvas.SetActive(active && _visible);
  }

  public void Reset() {
    _visible = false;
  }

  public void StartSliding(bool slideOn) {
    gameObject.SetActive(true);
    _slideOn = slideOn;
    if (!_isSliding) {
      StartCoroutine(SlidePanels());
    }
  }

  public IEnumerator SlidePanels() {
    _isSliding = true;
    _visible = true;
    if (_active) Canvas.SetActive(true);

    // Slide-on snaps both panels to their start positions and then moves them one after the other.
    // SlideHorizPanelOnFirst picks which panel goes first, and slide-off uses the reverse order.
    do {
      if (_slideOn) {
        Vector2 vertPos = VertPanel.anchoredPosition;
        vertPos.y = VertPanelStartY;
        VertPanel.anchoredPosition = vertPos;

        Vector2 horizPos = HorizPanel.anchoredPosition;
        horizPos.x = HorizPanelStartX;
        HorizPanel.anchoredPosition = horizPos;

        RealTimer timer;
        if (SlideHorizPanelOnFirst) {
          timer = new RealTimer(HorizPanelAnimTime);
          while (!timer.Expired) {
            yield return null;
            horizPos.x = Mathf.Lerp(HorizPanelStartX, HorizPanelEndX, timer.ElapsedFraction);
            HorizPanel.anchoredPosition = horizPos;
          }
          timer.Start(VertPanelAnimTime);
          while (!timer.Expired) {
            yield return null;
            vertPos.y = Mathf.Lerp(VertPanelStartY, VertPanelEndY, timer.ElapsedFraction);
            VertPanel.anchoredPosition = vertPos;
          }
        } else {
          timer = new RealTimer(VertPanelAnimTime);
          // Each step yields before moving, so the first movement appears a frame later.
          // Mathf.Lerp clamps its fraction, so any overshoot lands on the end value. With the
          // defaults, halfway through this move y is 1000 + (-37 - 1000) * 0.5 = 481.5.
          while (!timer.Expired) {
            yield return null;
            vertPos.y = Mathf.Lerp(VertPanelStartY, VertPanelEndY, timer.ElapsedFraction);
            VertPanel.anchoredPosition = vertPos;
          }
          timer.Start(HorizPanelAnimTime);
          while (!timer.Expired) {
            yield return null;
            horizPos.x = Mathf.Lerp(HorizPanelStartX, HorizPanelEndX, timer.ElapsedFraction);
            HorizPanel.anchoredPosition = horizPos;
          }
        }
      }

      if (UpdateFade != null) {
        while (!UpdateFade()) {
          yield return null;
        }
      }

      if (!_slideOn) {
        // Slide-off lerps from the End values, not from where the panels are, so a panel stopped
        // mid-way jumps to its end position first.
        Vector2 vertPos = VertPanel.anchoredPosition;
        Vector2 horizPos = HorizPanel.anchoredPosition;

        RealTimer timer;
        if (SlideHorizPanelOnFirst) {
          timer = new RealTimer(VertPanelAnimTime);
          while (!timer.Expired) {
            yield return null;
            vertPos.y = Mathf.Lerp(VertPanelEndY, VertPanelExitY, timer.ElapsedFraction);
            VertPanel.anchoredPosition = vertPos;
          }
          timer.Start(HorizPanelAnimTime);
          while (!timer.Expired) {
            yield return null;
            horizPos.x = Mathf.Lerp(HorizPanelEndX, HorizPanelExitX, timer.ElapsedFraction);
            HorizPanel.anchoredPosition = horizPos;
          }
        } else {
          timer = new RealTimer(HorizPanelAnimTime);
          while (!timer.Expired) {
            yield return null;
            horizPos.x = Mathf.Lerp(HorizPanelEndX, HorizPanelExitX, timer.ElapsedFraction);
            HorizPanel.anchoredPosition = horizPos;
          }
          timer.Start(VertPanelAnimTime);
          while (!timer.Expired) {
            yield return null;
            vertPos.y = Mathf.Lerp(VertPanelEndY, VertPanelExitY, timer.ElapsedFraction);
            VertPanel.anchoredPosition = vertPos;
          }
        }
      }
    } while (UpdateFade != null && !UpdateFade());

    // Cleared before the callbacks, so a callback that calls StartSliding starts a new coroutine
    // instead of only changing the direction.
    _isSliding = false;

    if (!_slideOn && OnFinishedSlideOff != null) {
      OnFinishedSlideOff();
    } else if (_slideOn && OnFinishedSlideOn != null) {
      OnFinishedSlideOn();
    }

    if (!_slideOn) {
      gameObject.SetActive(false);
    }
    // Visibility follows the final direction. After a slide-off, the canvas is hidden, and the
    // object has already been deactivated just above.
    _visible = _slideOn;
    if (!_visible) Canvas.SetActive(false);
  }
}
