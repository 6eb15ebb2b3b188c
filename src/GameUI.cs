/*
 * Builds and swaps the top-level screen UI. On each scene change it destroys the previous view and
 * puts a splash, in-game or map-selector prefab under UIHolder. It runs the startup logo and then
 * loads a splash scene, and it handles fades between scenes. Scene loads go through DoSceneLoad:
 * it fades to black, starts an async load, and holds the overlay until InitUI clears
 * _waitingForSceneLoad, no terrain is pending and a minimum time has passed. The same FadeOverlay
 * and TooltipText are shared by scene loads, DoFadeUpAndDown and the secret flash. It also drives
 * touch indicators, a double-press UI toggle and debug text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameUI : View {

	private static GameUI _instance;

	public InGameView InGameUIPrefab;
	public MapSelectorView MapSelectorUIPrefab;
	public SplashScreenUI SplashScreenUIPrefab;
	public Transform UIHolder;
	private SplashScreenUI _splashScreenUI;
	private InGameView _inGameUI;
	private MapSelectorView _mapSelectorUI;

	public Text FPSText;

	public TutorialUI SecondaryTutorialUI;
	public TutorialUI TutorialUI;
	public Image LoadingIcon;

	/// <summary>
	/// Set once the splash view has been built, so later InitUI calls on this component go on to
	/// the in-game or map-selector view.
	/// </summary>
	private bool _doneSplash = false;

	public Image Logo;
	public string SplashScene;
	public string AltSplashScene;
	private bool _loadedSplashScene = false;
	public GameObject CheatInUse;

	public CanvasGroup FadeOverlay;

	/// <summary>
	/// Set by DoSceneLoad just before the async load starts and cleared at the end of InitUI; the
	/// loading wait holds while it is true.
	/// </summary>
	private bool _waitingForSceneLoad = false;

	public Canvas Canvas;

	public RectTransform[] TouchIndicators;

	public PopupUI Popup;

	/// <summary>
	/// Count of TouchIndicators left active last frame, so indicators past the current touch count
	/// can be hidden.
	/// </summary>
	private int _numTouchesActive = 0;
	public bool _showTouches = false;

	public static event Action OnSplashSceneLoaded = () => { };

	[SoundGroupAttribute]
	public string ButtonSound = "UI_Button";

	public Text TooltipText;

	/// <summary>
	/// Collects AddDebugText output while no instance exists; OnEnable moves it into DebugText.
	/// </summary>
	public static string QueuedDebugText = string.Empty;

	public RawImage Vignette;

	public float VignetteAlphaLandscape = 0.92f;

	public float VignetteAlphaPortrait = 0.8f;

	public static GameUI Instance
	{
		get
		{
			return _instance;
		}
	}

	public Text DebugText;

	bool _showUI = true;
	float _lastUIToggleTime = 0f;
	float _lastTapTime = 0f;

	public MapSelectorView MapSelectorUI
	{
		get
		{
			return _mapSelectorUI;
		}
	}

	public bool LoadedSplashScene
	{
		get { return _loadedSplashScene; }
	}

	public bool ShowingTouches
	{
		get
		{
			return _showTouches;
		}
	}

	/// <summary>
	/// Terrains that raised OnTerrainEnabled but not yet OnTerrainCreated or OnTerrainDestroyed;
	/// DoSceneLoad keeps waiting until this list is empty.
	/// </summary>
	List<Terrain> _waitingTerrains = new List<Terrain>();

	protected override void OnEnable()
	{

		base.OnEnable();

		// Shows any debug text that was queued before this instance became Instance.
		if (QueuedDebugText != string.Empty)
		{

			DebugText.gameObject.SetActive(true);
			DebugText.text = QueuedDebugText;
			QueuedDebugText = string.Empty;
			
		}

		_instance = this;

		// Each scene change rebuilds the screen UI through InitUI.
		GameScene.OnSceneChanged += OnSceneChanged;

		// With no logo the UI is built at once; otherwise UpdateLogo runs first, and InitUI
		// destroys the logo whenever it next runs.
		if (Logo == null)
		{
			InitUI();
		}
		else
		{
			StartCoroutine(UpdateLogo());
		}

		Terrain.OnTerrainCreated += OnTerrainCreated;
		Terrain.OnTerrainDestroyed += OnTerrainDestroyed;
		Terrain.OnTerrainEnabled += OnTerrainEnabled;
	}

	protected override void OnViewResolutionChanged(Vector2 resolution)
	{
		base.OnViewResolutionChanged(resolution);

		// A strictly wider screen counts as landscape, so a square screen uses the portrait alpha.
		Vignette.color = Vignette.color.SetAlpha(Screen.width > Screen.height ? VignetteAlphaLandscape : VignetteAlphaPortrait);
	}

	void OnSceneChanged()
	{

		InitUI();

	}

	void OnTerrainEnabled(Terrain terrain)
	{
		_waitingTerrains.Add(terrain);
	}

	void OnTerrainDestroyed(Terrain terrain)
	{
		_waitingTerrains.Remove(terrain);
	}

	/// <summary>
	/// Finishing creation clears a terrain from the wait, the same as destruction.
	/// </summary>
	void OnTerrainCreated(Terrain terrain)
	{
		_waitingTerrains.Remove(terrain);
	}

	public void InitUI()
	{

		// Read first, because a non-null current hole picks the in-game view over the map
		// selector.
		HoleData hole = GameScene.CurrentHole;

		if (Logo != null)
		{
			Destroy(Logo);
		}
		if (_splashScreenUI != null)
		{
			Destroy(_splashScreenUI.gameObject);
		}
		else if (_mapSelectorUI != null)
		{
			Destroy(_mapSelectorUI.gameObject);
		}
		if (_inGameUI != null)
		{
			Destroy(_inGameUI.gameObject);
		}

		SecondaryTutorialUI.gameObject.SetActive(false);
		TutorialUI.gameObject.SetActive(false);

		// The splash view is chosen only on the first call that finds a SplashCamera in the scene.
		if (!_doneSplash && FindObjectOfType<SplashCamera>() != null)
		{

			_doneSplash = true;
			_splashScreenUI = Instantiate(SplashScreenUIPrefab);
			// Parenting with worldPositionStays false, then zeroing the position and resetting the
			// scale, fits the prefab to UIHolder's space.
			_splashScreenUI.transform.SetParent(UIHolder, false);
			_splashScreenUI.transform.localPosition = Vector3.zero;
			_splashScreenUI.transform.localScale = Vector3.one;

		}
		else if (hole != null)
		{

			_inGameUI = Instantiate(InGameUIPrefab);
			_inGameUI.transform.SetParent(UIHolder, false);
			_inGameUI.transform.localPosition = Vector3.zero;
			_inGameUI.transform.localScale = Vector3.one;

		}
		else
		{

			_mapSelectorUI = Instantiate(MapSelectorUIPrefab);
			_mapSelectorUI.transform.SetParent(UIHolder, false);
			_mapSelectorUI.transform.localPosition = Vector3.zero;
			_mapSelectorUI.transform.localScale = Vector3.one;
			
		}

		// Lets a pending DoSceneLoad move past its wait loop, once no terrains are pending and the
		// minimum time has passed.
		_waitingForSceneLoad = false;

	}

	protected override void UpdateView()
	{

		base.UpdateView();

		if (GameData.ToggleUIModeActivated)
		{
			if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.H))
			{

				// For one second after a toggle, presses are ignored entirely.
				if (Time.realtimeSinceStartup > _lastUIToggleTime + 1f)
				{

					// A second press within 0.4s of the last counted one toggles the UI. Presses
					// at 10.0 and 10.3 toggle, and further presses are then ignored until 11.3.
					if (Time.realtimeSinceStartup < _lastTapTime + 0.4f)
					{

						_lastUIToggleTime = Time.realtimeSinceStartup;

						_showUI = !_showUI;
						UIHolder.gameObject.SetActive(_showUI);

					}

					_lastTapTime = Time.realtimeSinceStartup;

				}
			}
		}

		UpdateTouchIndicators();
	}

	void UpdateTouchIndicators()
	{
		if (!_showTouches)
		{
			return;
		}

		int touches = 0;
		for (int i=0; i < Input.touchCount; ++i) {
			if (i < TouchIndicators.Length)
			{
				touches++;
				TouchIndicators[i].gameObject.SetActive(true);
				RectTransform canvasRect = Instance.Canvas.GetComponent<RectTransform>();
				// Maps screen pixels to canvas coordinates centred on the canvas middle. With a
				// 1080-wide screen and an 800-wide canvas, x=540 gives 540/1080*800-400 = 0.
				Vector2 pos = new Vector2(Input.GetTouch(i).position.x / Screen.width * canvasRect.sizeDelta.x - (canvasRect.sizeDelta.x * 0.5f),
					Input.GetTouch(i).position.y / Screen.height * canvasRect.sizeDelta.y - (canvasRect.sizeDelta.y * 0.5f));
				TouchIndicators[i].anchoredPosition = pos;
			}
		}

		// Touches beyond the indicator count are dropped, and indicators left from a larger
		// previous count are hidden here.
		if (touches < _numTouchesActive)
		{
			for (int i = touches; i < _numTouchesActive; ++i)
			{
				TouchIndicators[i].gameObject.SetActive(false);
			}
		}

		_numTouchesActive = touches;
	}

	IEnumerator UpdateLogo()
	{
		int framesWaited = 0;
		float time = 0f;
		// Waits while Unity's own splash screen shows, for at most two seconds.
		while (Application.isShowingSplashScreen && time < 2f)
		{
			yield return null;
			time += Time.deltaTime;
			framesWaited++;
		}

		if (Logo != null && !_loadedSplashScene)
		{
			bool skipRequested = false;
			float timeMult = 1f;

			// The logo holds until _activeTime passes 6. After a click or confirm, and once
			// _activeTime is past 1, the limit drops to 1+5*0.2 = 2.
			while (_activeTime < 1f + 5f * timeMult)
			{
				yield return null;

				if (Input.GetMouseButtonDown(0) || InputHelper.PressedConfirmButton())
				{
					skipRequested = true;
				}

				if (_activeTime > 1f && skipRequested)
				{
					timeMult = 0.2f;
				}
			}

			_loadedSplashScene = true;
			// When an alternative scene is set, each of the two scenes is picked about half the
			// time.
			if (!string.IsNullOrEmpty(AltSplashScene) && UnityEngine.Random.value < 0.5f)
			{
				LoadSceneWithFade(AltSplashScene);
			}
			else
			{
				LoadSceneWithFade(SplashScene);
			}

			OnSplashSceneLoaded();
		}
	}

	public void LoadSceneWithFade(string scene, float initialDelay = 0f)
	{
		StartCoroutine(DoSceneLoad(scene, initialDelay));
		CheatInUse.SetActive(GameScene.Instance.GameData.HasUnlockedAllByCheat);
	}

	private IEnumerator DoSceneLoad(string scene, float initialDelay = 0f)
	{

		GameScene.IsFadingOutScene = true;
		RealTimer timer = new RealTimer(initialDelay);

		// With no delay the loop is skipped and the fade starts on the same frame.
		while (initialDelay > 0f && !timer.Expired)
		{
			yield return null;
		}

		// A random localized tooltip is shown only when a game scene with a current course exists.
		if (GameScene.Instance == null || GameScene.CurrentCourse == null)
		{
			TooltipText.text = string.Empty;
		}
		else
		{
			TooltipText.text = Localization.Get(GameScene.Instance.GameData.Tooltips.PureRandomElement(string.Empty));
		}

		TooltipText.color = TooltipText.color.SetAlpha(0f);

		List<SoundGroupVariation> variations = MasterAudio.GetAllPlayingVariationsInBus("SFX");

		foreach (SoundGroupVariation variation in variations)
		{
			// SFX-bus sounds are stopped only when audio is off; otherwise they keep playing
			// through the fade.
			if (!GameData.AudioOn)
			{
				variation.Stop();
			}
		}

		timer = new RealTimer(0.5f);

		// Fades the overlay and tooltip up together over half a second.
		FadeOverlay.gameObject.SetActive(true);
		while (!timer.Expired)
		{
			yield return null;
			
			FadeOverlay.alpha = timer.ElapsedFraction;
			TooltipText.color = TooltipText.color.SetAlpha(timer.ElapsedFraction);
		}

		yield return null;

		_waitingForSceneLoad = true;

		SceneManager.LoadSceneAsync(scene);

		float timeWaiting = 0f;
		float timeSinceLastChange = 0f;

		// The minimum wait is 2s, or 3s on a 1-in-10 roll when a tooltip is showing.
		float minTimeToWait = TooltipText.text.Length > 0 && UnityEngine.Random.Range(0, 10) == 0 ? 3f : 2f;

		while (_waitingForSceneLoad || _waitingTerrains.Count > 0 || timeWaiting < minTimeToWait)
		{
			yield return null;
			timeWaiting += Time.deltaTime;

			// After one second the loading icon appears and steps 30 degrees every tenth of a
			// second.
			if (timeWaiting > 1f)
			{
				LoadingIcon.gameObject.SetActive(true);
				timeSinceLastChange += Time.deltaTime;
				if (timeSinceLastChange > 0.1f)
				{
					timeSinceLastChange = 0f;
					RectTransform r = LoadingIcon.rectTransform;
					r.localEulerAngles = r.localEulerAngles - new Vector3(0f, 0f, 30f);
				}
			}
		}

		LoadingIcon.gameObject.SetActive(false);

		// Fades back in over half a second, with the tooltip following the overlay alpha.
		timer = new RealTimer(0.5f);

		while (!timer.Expired)
		{
			yield return null;
			
			FadeOverlay.alpha = 1f - timer.ElapsedFraction;
			TooltipText.color = TooltipText.color.SetAlpha(FadeOverlay.alpha);
		}

		FadeOverlay.gameObject.SetActive(false);
	}

	public void FadeUpAndDown(Action OnFadeUp, float initialDelay, float waitTime)
	{
		StartCoroutine(DoFadeUpAndDown(OnFadeUp, initialDelay, waitTime));
	}

	IEnumerator DoFadeUpAndDown(Action OnFadeUp, float initialDelay, float waitTime)
	{
		// Unlike DoSceneLoad, this fade clears IsFadingOutScene again at the end.
		GameScene.IsFadingOutScene = true;
		RealTimer timer = new RealTimer(initialDelay);

		while (initialDelay > 0f && !timer.Expired)
		{
			yield return null;
		}

		timer = new RealTimer(0.5f);

		TooltipText.text = string.Empty;

		FadeOverlay.gameObject.SetActive(true);
		while (!timer.Expired)
		{
			yield return null;
			
			FadeOverlay.alpha = timer.ElapsedFraction;
		}

		yield return null;

		// Called while the overlay is fully opaque, so changes it makes are hidden until the fade
		// back.
		OnFadeUp();

		// WaitForSeconds follows scaled game time, unlike the RealTimer fades.
		yield return new WaitForSeconds(waitTime);

		timer = new RealTimer(0.5f);

		while (!timer.Expired)
		{
			yield return null;
			
			FadeOverlay.alpha = 1f - timer.ElapsedFraction;
		}

		FadeOverlay.gameObject.SetActive(false);

		GameScene.IsFadingOutScene = false;
	}

	public void EnableTouchIndicators()
	{
		_showTouches = true;
	}

	public void DisableTouchIndicators()
	{
		_showTouches = false;

		// Only indicators counted as active are hidden before the count resets.
		for (int i = 0; i < _numTouchesActive; ++i)
		{
			TouchIndicators[i].gameObject.SetActive(false);
		}
		_numTouchesActive = 0;
	}

	public static void PlayButtonSound()
	{
		MasterAudio.PlaySoundAndForget(Instance.ButtonSound);
	}

	public void ShowPopupUI(string Message, string ConfirmText, string CancelText, Action OnConfirm = null, Action OnCancel = null)
	{
		Popup.Show(Message, ConfirmText, CancelText, OnConfirm, OnCancel);
	}

	public bool PopupVisible()
	{
		return Popup.gameObject.activeSelf;
	}

	public static void AddDebugText(string text)
	{
		if (Instance == null)
		{
			// Kept until the next OnEnable, which shows it in DebugText.
			QueuedDebugText = QueuedDebugText + text + "\n";
		}
		else
		{
			Instance.DebugText.gameObject.SetActive(true);
			Instance.DebugText.text = Instance.DebugText.text + text + "\n";
		}
	}

	public void DoSecretFlash()
	{
		StartCoroutine(UpdateSecretFlash());
	}

	/// <summary>
	/// Raises the overlay to 0.6 alpha over 0.2s, holds for 0.2s and lowers it over 0.2s, with the
	/// tooltip cleared.
	/// </summary>
	IEnumerator UpdateSecretFlash()
	{
		TooltipText.text = string.Empty;
		RealTimer timer = new RealTimer(0.2f);

		FadeOverlay.gameObject.SetActive(true);
		while (!timer.Expired)
		{
			yield return null;
			
			FadeOverlay.alpha = Mathf.Lerp(0f, 0.6f, timer.ElapsedFraction);
		}

		timer = new RealTimer(0.2f);

		while (!timer.Expired)
		{
			yield return null;
		}

		timer = new RealTimer(0.2f);

		while (!timer.Expired)
		{
			yield return null;

			FadeOverlay.alpha = Mathf.Lerp(0.6f, 0f, timer.ElapsedFraction);
		}

		yield return null;

		// The overlay is turned off only if the alpha ended at exactly zero.
		if (FadeOverlay.alpha == 0f)
		{
			FadeOverlay.gameObject.SetActive(false);
		}
	}
}
