/*
 * Splash view driven each frame by View's UpdateView. The logo fades in after one second of active
 * time and the start prompt after five, and a click or confirm press loads NextScene once.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashScreenUI : View {
  public Image Logo;
  public Text StartPrompt;
  public float FadeDuration = 2.0f;

  private float _fadeT;
  private float _promptFadeT;
  public string NextScene;
  private bool _doneLoad = false;

  void Start() {
    Logo.color = Color.clear;
    StartPrompt.color = Color.clear;
  }

  protected override void UpdateView () {
    if (_activeTime > 1.0f) {
      _fadeT = Mathf.MoveTowards(_fadeT, 1.0f, Time.deltaTime / FadeDuration);

      Logo.color = Color.Lerp(Color.clear, Color.white, _fadeT);

      // Both fades use scaled time. With FadeDuration 2, the logo reaches full white two seconds
      // after it starts, and the prompt takes one second.
      if (_activeTime > 5.0f) {
        _promptFadeT = Mathf.MoveTowards(_promptFadeT, 1.0f, Time.deltaTime);
        StartPrompt.color = Color.Lerp(Color.clear, Color.black, _promptFadeT);
      }
    }

    if (Input.GetMouseButtonDown(0) || InputHelper.PressedConfirmButton()) {
      if (!_doneLoad && !GameUI.Instance.PopupVisible()) {
        _doneLoad = true;
        GameUI.Instance.LoadSceneWithFade(NextScene, 0.0f);
      }
    }

    if (InputHelper.PressedBackButton()) {
      Application.Quit();
    }
  }
}
