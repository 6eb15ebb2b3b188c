using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using System.Collections;
using System.Collections.Generic;

public class MapSelectorView : View
{
    public HoleUI3D HoleUI3dPrefab;
    public CourseUI3D CourseUI3dPrefab;
    public Vector3 CourseUIOffset = new Vector3(4f, 2f, -6f);
    public CanvasGroup CourseUIParent;

    public Vector3 CourseUIOffsetSelected;

    public CanvasGroup CourseLockedPrompt;
    public Text CourseLockedText;

    public Text StarsText;
    public GameObject StarHolder;

    public Text BuildNumberText;

    public Text ChampionshipLockedText;
    public Text ChampionshipScoreText;
    public Text ChampionshipParText;

    public CanvasGroup CourseCanvasGroup;

    public Button FreePlayButton;
    public GameObject FreePlayGroup;

    public Button ChampionshipButton;
    public GameObject ChampionshipDisabled;

    public Button BackButton;

    public Image LanguageButton;
    public Transform LanguageGridTV;

    public Text ChampionshipStarsText;
    public Text FreePlayStarsText;

    public GameObject ChampionshipGroup;

    public RectTransform CourseInfoContent;
    public Transform CourseInfoLandscapePanel;
    public Transform CourseInfoPortraitPanel;
    public RawImage CourseInfoBackgroundPanel;
    public Button CancelCourseInfoButton;
    public Text CourseInfoNumHolesText;

    public Sprite AudioOnIconSource;
    public Sprite AudioOffIconSource;

    public Sprite LowQualityIconSource;
    public Sprite MediumQualityIconSource;
    public Sprite HighQualityIconSource;

    public Sprite GooglePlayConnectedIconSource;
    public Sprite GooglePlayDisconnectIconSource;
    public Sprite GooglePlayMultiplayerIconSrc;

    public Image QualityButton;
    public Image AudioButton;

    public Text TimedModeText;
    public Text ChampionshipModeText;

    public GameObject TimedModeGroup;

    public Button TimedModeButton;
    public GameObject TimedModeDisabled;
    public Text TimedModeLockedText;

    public Text BestTimeText;
    public Text TargetTimeBronzeText;
    public Text TargetTimeSilverText;
    public Text TargetTimeGoldText;

    public GameObject TargetTimeGroup;
    public GameObject TargetTimeCourseInfoGroup;

    public Text TimedModeStarsText;

    public Button InfoPageBackButton;
    public Button LanguageBackButton;
    public Button RightArrow;
    public Button LeftArrow;

    public Button MPButton;
    public Image MPButtonIcon;

    public Sprite MPSprite;
    public Sprite MPCancelSprite;

    public Button PlayOfflineButton;
    public Button PlayOnlineButton;
    public CanvasGroup PlayOnlineButtonGroup;
    public Image PlayOnlineImage;

    public Button DismissMPButton;
    public GameObject MPScreen;
    private bool _mpScreenActive = false;

    public Text MPGameTypeText;
    public GameObject MPChooseCourse;

    public GameObject MPChooseModeGroup;
    public GameObject MPChooseNumPlayersGroup;

    public MPGameButton MPGameButtonPrefab;

    public GameObject MPGamesListGroup;
    public GridLayoutGroup MPGamesHolder;
    public GameObject MPGamesSpinner;

    public Button RefreshMatchesButton;

    public Text AwaitingConnectionText;

    public GameObject MPGameInfoGroup;
    public GameObject MPGameInfoContentsGroup;
    public ParBoard YourMPGameParBoard;
    public ParBoard TheirMPGameParBoard;
    public Text MPMatchNameText;
    public Text GetMatchInfoPrompt;

    public CanvasGroup TVChoosePlayersGroup;
    public Button TVChooseOnePlayerButton;
    public Button WaitForMatchButton;
    public Button PlayMatchButton;
    public Button QuitMatchButton;

    public Text CreditsText;
    [System.NonSerialized]
    private float _lastTimeDraggedCredits = 0f;

    [System.NonSerialized]
    private List<MPGameButton> _mpGameButtons = new List<MPGameButton>();

    private MatchData _selectedMatch = null;

    public Text CheatUnlockText;

    public DotMenuUI DotMenu;

    [SoundGroup]
    public string GameModeScreenAppear;
    [SoundGroup]
    public string GameModeScreenClose;
    [SoundGroup]
    public string PlayGameModeSound;

    private SceneSelection _currentSelector;
    private MenuCamera _menuCamera;
    private List<CourseUI3D> _courseUI = new List<CourseUI3D>();
    private List<HoleUI3D> _holeUI = new List<HoleUI3D>();

    private bool _isLandscape = true;

    public float BGFadeLandscapeWidth = 510f;
    public float BGFadePortraitWidth = 200f;
    public float CourseUIYPosPortrait = -160f;
    public float CourseUIYPosLandscape = -194f;

    public RectTransform SubOptions;
    public Button OptionsButton;
    public Image OptionsIcon;
    public GameObject InfoPanel;
    public GameObject LanguagePanel;
    public Button StatsButton;
    public GameObject InfoPageContents;
    public GameObject StatsPageContents;
    public GridLayoutGroup StatsGrid;
    public StatsEntryUI StatsEntryPrefab;
    public Text QualityText;

    private IEnumerator _courseLockedPromptCoroutine;

    private void Start()
    {
        GameScene.CurrentPlayerIdx = 0;
        for (int i = 0; i < GameScene.Players.Count; ++i)
        {
            GameScene.Players[i].Reset();
        }
        Time.timeScale = 1f;

        int numStars = GameScene.Instance.GameData.GetNumStars();
        StarsText.text = numStars.ToString();

        CourseLockedPrompt.gameObject.SetActive(false);

        UpdateCheatUnlockText();

        Terrain[] scenes = FindObjectsOfType<Terrain>();

        SocialConfig.OnConnectionStatusEvent += OnConnectionStatusChanged;

        MiscButton.gameObject.SetActive(false);
        if (GooglePlayMultiplayerIconSrc != null)
        {
            PlayOnlineImage.sprite = GooglePlayMultiplayerIconSrc;
        }

        GameScene.InOnlineGame = false;
        GameScene.InPassAndPlay = false;
        GameScene.WatchingReplay = false;
        MPScreen.SetActive(false);
		UpdateGameType();
        MPChooseCourse.SetActive(false);
        MPGameInfoGroup.SetActive(false);
        DismissMPButton.gameObject.SetActive(false);

        for (int i = 0; i < scenes.Length; ++i)
        {
            SceneSelection sceneSelection = scenes[i].GetComponent<SceneSelection>();
            if (sceneSelection != null)
            {
                if (sceneSelection.Hole != null)
                {
                    if (sceneSelection.Hole.Exists &&
                        (sceneSelection.Hole.IsVisibleWhenHidden || (sceneSelection.Hole.IsSecret && sceneSelection.Hole.SecretFound)))
                    {
                        HoleUI3D holeUI = Instantiate<HoleUI3D>(HoleUI3dPrefab);
                        holeUI.name = "holeUI " + sceneSelection.Hole.name;
                        _holeUI.Add(holeUI);
                        holeUI.transform.SetParent(transform, false);
                        holeUI.transform.localScale = Vector3.one;
                        holeUI.InitHole(sceneSelection);
                        UpdateHoleUIPos(holeUI);

                        OptionsButton.gameObject.SetActive(false);

                        DotMenu.AddButton(SelectDotMenuItem);
                    }
                }
                else if (sceneSelection.Course != null)
                {
                    if (!sceneSelection.Course.IsHidden())
                    {
                        //find number of courses that are hidden before this one, to calc x offset
                        int numHiddenCourses = 0;
                        for (int j = 0; j < GameScene.Instance.GameData.Courses.Length; ++j)
                        {
                            CourseData course = GameScene.Instance.GameData.Courses[j];
                            if (course.IsHidden() && sceneSelection.Course.DefaultPosition > course.DefaultPosition)
                            {
                                numHiddenCourses += 1;
                            }
                        }


                        CourseUI3D courseUI = Instantiate<CourseUI3D>(CourseUI3dPrefab);
                        _courseUI.Add(courseUI);
                        courseUI.name = "courseUI " + scenes[i].name;
                        courseUI.transform.SetParent(CourseUIParent.transform, false);
                        courseUI.transform.localScale = Vector3.one;
                        UpdateCourseUIPos(courseUI);
                        courseUI.InitCourse(sceneSelection);

                        BackButton.gameObject.SetActive(false);
                        _inCourseSelector = true;

                        DotMenu.AddButton(SelectDotMenuItem);
                    }
                }
            }
        }
        _canShowMP = _inCourseSelector;
        if (numStars < GameScene.Instance.GameData.Courses[0].StarsRequired) {
            _canShowMP = false;
        }
        MPButton.gameObject.SetActive(_canShowMP);
        OnConnectionStatusChanged();

        LanguagePanel.gameObject.SetActive(false);
        SetupLanguagePanel();

        ObjectHelper.TransformSetY(SubOptions, OptionsClosedY);
        SubOptions.gameObject.SetActive(false);
        _currentOptionsY = OptionsClosedY;

        SetQualityIcon();
        SetAudioIcon();

        CourseCanvasGroup.gameObject.SetActive(false);
        TVChoosePlayersGroup.gameObject.SetActive(false);

        InOptionsMenu = false;

        BuildNumberText.text = GameScene.Instance.GameData.BuildNumber;

        OnViewResolutionChanged(new Vector2(Screen.width, Screen.height));

        Multiplayer.OnMatchDataLoaded += OnMatchDataLoaded;
        Multiplayer.OnMatchFound += OnMatchFound;
        Multiplayer.OnMatchDataBeginUpdating += OnMatchBeginUpdating;
        MPGameButton.OnShowInfo += OnShowMatchInfo;

        UpdateGooglePlayButtons();
    }
    private bool _inCourseSelector;

    private void OnDestroy()
    {
        Multiplayer.OnMatchDataLoaded -= OnMatchDataLoaded;
        Multiplayer.OnMatchFound -= OnMatchFound;

        Multiplayer.OnMatchDataBeginUpdating -= OnMatchBeginUpdating;
        MPGameButton.OnShowInfo -= OnShowMatchInfo;
        SocialConfig.OnConnectionStatusEvent -= OnConnectionStatusChanged;
    }

    private void UpdateCourseUIPos(CourseUI3D uiObj)
    {
        if (MenuCamera.Instance == null || MenuCamera.Instance.Camera == null)
            return;
        RectTransform canvasTransform = GameUI.Instance.Canvas.GetComponent<RectTransform>();
        float yPos = Screen.width > Screen.height ? CourseUIYPosLandscape : CourseUIYPosPortrait;
        if (uiObj.Selector == null)
        {
            Vector3 pos = uiObj.Pos + CourseUIOffset;
            Vector2 viewportPortPos = MenuCamera.Instance.Camera.WorldToViewportPoint(pos);
            Vector2 actualPos = new Vector2(viewportPortPos.x * canvasTransform.sizeDelta.x - (canvasTransform.sizeDelta.x * 0.5f),
                yPos);
            uiObj.RectTransform.anchoredPosition = actualPos;
        }
        else
        {
            Vector3 pos = uiObj.Selector.transform.position + CourseUIOffset;
            Vector2 viewportPortPos = MenuCamera.Instance.Camera.WorldToViewportPoint(pos);
            Vector2 actualPos = new Vector2(viewportPortPos.x * canvasTransform.sizeDelta.x - (canvasTransform.sizeDelta.x * 0.5f),
                yPos);
            uiObj.RectTransform.anchoredPosition = actualPos;

            if (uiObj.Selector == MenuCamera.Instance.CurrentSelector)
            {
                float lerp = MenuCamera.Instance.CurrentSelector == uiObj.Selector ?
                    iTween.FloatInterp(0f, 1f, MenuCamera.Instance.FocusLerp, iTween.EaseType.easeInOutCubic) : 0f;

                actualPos.x = Mathf.Lerp(actualPos.x, 0f, lerp);
                uiObj.RectTransform.anchoredPosition = actualPos;

                float namePosMult = _isLandscape ? 0.48f : 0.6f;
                Vector3 namePos = uiObj.NameText.rectTransform.anchoredPosition;
                namePos.x = Mathf.Lerp(0f, -canvasTransform.rect.width * namePosMult, lerp);

                uiObj.NameText.resizeTextMaxSize = (int)Mathf.Lerp(uiObj.CachedFontSize, uiObj.CachedFontSize * uiObj.FocusedFontScale, lerp);
                uiObj.NameText.fontSize = uiObj.NameText.resizeTextMaxSize;
                uiObj.NameText.rectTransform.pivot = new Vector3(Mathf.Lerp(0.5f, 0f, lerp), 0.5f);
                uiObj.NameText.rectTransform.anchoredPosition = namePos;
                uiObj.NameText.alignment = lerp > 0.5f ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;

                namePos = uiObj.LocationText.rectTransform.anchoredPosition;
                namePos.x = Mathf.Lerp(0f, -canvasTransform.rect.width * namePosMult, lerp);
                uiObj.LocationText.rectTransform.pivot = new Vector3(Mathf.Lerp(0.5f, 0f, lerp), 0.5f);
                uiObj.LocationText.rectTransform.anchoredPosition = namePos;
                uiObj.LocationText.alignment = lerp > 0.5f ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
            }

        }

    }

    private void UpdateHoleUIPos(HoleUI3D uiObj)
    {
        if (MenuCamera.Instance == null || MenuCamera.Instance.Camera == null)
            return;
        RectTransform canvasTransform = GameUI.Instance.Canvas.GetComponent<RectTransform>();
        Vector3 pos = uiObj.Pos + CourseUIOffset;
        Vector2 viewportPortPos = MenuCamera.Instance.Camera.WorldToViewportPoint(pos);
        Vector2 actualPos = new Vector2(viewportPortPos.x * canvasTransform.sizeDelta.x - (canvasTransform.sizeDelta.x * 0.5f),
            viewportPortPos.y * canvasTransform.sizeDelta.y - (canvasTransform.sizeDelta.y * 0.5f));
        uiObj.RectTransform.anchoredPosition = actualPos;
    }

    private void LateUpdate()
    {
        if (_inCourseSelector)
        {
            for (int i = 0; i < _courseUI.Count; ++i)
            {
                UpdateCourseUIPos(_courseUI[i]);
            }
        }
        else
        {
            for (int i = 0; i < _holeUI.Count; ++i)
            {
                UpdateHoleUIPos(_holeUI[i]);
            }
        }
        if (_mpScreenActive && MPGamesHolder.transform.childCount > 0)
        {
            float maxHeight = MPGamesHolder.cellSize.y * (MPGamesHolder.transform.childCount - 1);
            if (MPGamesHolder.transform.localPosition.y > maxHeight)
            {
                Vector3 pos = MPGamesHolder.transform.localPosition;
                pos.y = maxHeight;
                MPGamesHolder.transform.localPosition = pos;
            }
        }
        if (InfoPanel.activeSelf) {
            ScrollRect scroll = CreditsText.transform.parent.GetComponent<ScrollRect>();
            if (Input.GetMouseButtonDown(0)) {
                _lastTimeDraggedCredits = Time.realtimeSinceStartup;
                scroll.movementType = ScrollRect.MovementType.Elastic;
            } else if (Time.realtimeSinceStartup > _lastTimeDraggedCredits + 3.0f) {
                Vector3 creditsPos = CreditsText.transform.localPosition;
                scroll.velocity = new Vector2(0f, 45f);
                scroll.movementType = ScrollRect.MovementType.Unrestricted;
                if (creditsPos.y > CreditsText.preferredHeight) {
                    float scrollY = scroll.GetComponent<RectTransform>().sizeDelta.y;
                    creditsPos.y = -scrollY;
                    CreditsText.transform.localPosition = creditsPos;
                }
            }
        }
    }


    protected override void OnViewResolutionChanged(Vector2 resolution)
    {
        base.OnViewResolutionChanged(resolution);

        if (resolution.x > resolution.y)
        {
            _isLandscape = true;
            var courseInfoRect = CourseInfoBackgroundPanel.rectTransform.rect;
            CourseInfoBackgroundPanel.rectTransform.sizeDelta = new Vector2(BGFadeLandscapeWidth, courseInfoRect.height);
        }
        else
        {
            _isLandscape = false;
            var courseInfoRect = CourseInfoBackgroundPanel.rectTransform.rect;
            CourseInfoBackgroundPanel.rectTransform.sizeDelta = new Vector2(BGFadePortraitWidth, courseInfoRect.height);
        }
    }

    public void OnFreePlay()
    {
        GameScene.Instance.InChampionshipMode = false;
        GameScene.InOnlineGame = false;
        GameScene.InPassAndPlay = false;
        GameScene.Instance.InTimedMode = false;
        for (int i = 0; i < GameScene.Players.Count; ++i)
        {
            GameScene.Players[i].Reset();
        }
        MasterAudio.PlaySoundAndForget(PlayGameModeSound);
        GameUI.Instance.LoadSceneWithFade(_currentSelector.Course.Scene);
    }

    public void OnChampionship()
    {
        MasterAudio.PlaySoundAndForget(PlayGameModeSound);
        if (GameScene.InOnlineGame)
        {
            _desiredCourseIdx = 0;
            for (int i = 0; i < GameScene.Instance.GameData.Courses.Length; ++i)
            {
                if (GameScene.Instance.GameData.Courses[i] == _currentSelector.Course)
                {
                    _desiredCourseIdx = i;
                }
            }
            Multiplayer.CurrentMatch.Course = _desiredCourseIdx;
            Multiplayer.PlayMatch(Multiplayer.CurrentMatch, true);
            GA.StartMultiplayer(_desiredCourseIdx > -1 ? GameScene.Instance.GameData.Courses[_desiredCourseIdx] : null);
        }
        else
        {
            StartChampionshipGame();
        }
    }

    private void StartChampionshipGame()
    {
        for (int i = 0; i < GameScene.Players.Count; ++i)
        {
            GameScene.Players[i].Reset();
        }

        GameScene.Instance.InChampionshipMode = true;
        GameScene.Instance.GameData.StartChampMode();
        if (GameScene.InPassAndPlay)
        {
            GA.StartMultiplayer(_currentSelector.Course);
        }

        GameUI.Instance.LoadSceneWithFade(_currentSelector.Course.Holes[0].Scene);
    }

    public void OnTimedMode()
    {
        for (int i = 0; i < GameScene.Players.Count; ++i)
        {
            GameScene.Players[i].Reset();
        }
        MasterAudio.PlaySoundAndForget(PlayGameModeSound);
        GameScene.Instance.InTimedMode = true;
        GameScene.Instance.GameData.StartTimedMode();
        GameUI.Instance.LoadSceneWithFade(_currentSelector.Course.Holes[0].Scene);
    }

    protected override void UpdateView()
    {
        base.UpdateView();
        if (MPGamesSpinner.activeSelf)
        {
            MPGamesSpinner.transform.localEulerAngles += new Vector3(0f, 0f, 200f * Time.deltaTime);
        }
        if (CourseCanvasGroup.alpha > 0.75f && _coursePanelTargetAlpha == 1f)
        {
            if (InputHelper.PressedConfirmButton())
            {
                PressCurrentButton();
            }
            else if (InputHelper.PressedBackButton() || InputHelper.PressedMenuButton())
            {
                if (TVChoosePlayersGroup.gameObject.activeSelf)
                {
                    TVChoosePlayersGroup.gameObject.SetActive(false);
                    CourseCanvasGroup.gameObject.SetActive(true);
                    FreePlayButton.Select();
                }
                else
                {
                    OnCancelMapUI();
                }
            }
        }
        else if (InputHelper.PressedConfirmButton() && PressAnyCurrentButton())
        {

        }
        else
        {
            if (_inCourseSelector)
            {
                if (OptionsButton.gameObject.activeSelf)
                {
                    if (InputHelper.PressedBackButton() || InputHelper.PressedMenuButton())
                    {
                        if (InfoPanel.activeSelf) {
                            OnCloseInfo();
                        } else {
                            #if UNITY_ANDROID
                            Application.Quit();
                            #endif
                        }
                    }
                }
                else if (InputHelper.PressedMenuButton())
                {
                    if (_mpScreenActive)
                    {
                        OnDismissMultiplayer();
                    }
                    else
                    {
                        OnToggleOptions();
                    }
                }
                else if (GameScene.InMultiplayerGame || _mpScreenActive || MPChooseCourse.activeSelf)
                {
                    if (InputHelper.PressedBackButton())
                    {
                        OnMultiplayerPressed();
                    }
                }
            }
            else
            {
                if (InputHelper.PressedMenuButton() || InputHelper.PressedBackButton())
                {
                    GameUI.Instance.MapSelectorUI.OnBack();
                }
            }
        }
    }

    public bool OptionsButtonHighlighted()
    {
        return OptionsButton.gameObject.activeSelf && EventSystem.current.currentSelectedGameObject == OptionsButton.gameObject;
    }

    public bool IsButtonHighlighted(Button button)
    {
        return button.gameObject.activeSelf && EventSystem.current.currentSelectedGameObject == button.gameObject;
    }

    private void SetAllowExitToHome(bool allow)
    {

    }

    public void OnCancelMapUI()
    {
        if (TVChoosePlayersGroup.gameObject.activeSelf)
        {
            return;
        }
        if (Time.time > _courseSelectorAppearTime + 0.3f && _coursePanelTargetAlpha == 1f)
        {
            DotMenu.gameObject.SetActive(true);

            _coursePanelTargetAlpha = 0f;

            MasterAudio.PlaySoundAndForget(GameModeScreenClose);

            UpdateMapUIPanel();

            if (_menuCamera)
            {
                _menuCamera.RestoreControl();
            }
        }

        if (!_mpScreenActive)
        {
            StartCoroutine(EnableOptionsButton());
        }
        DismissMPButton.gameObject.SetActive(MPChooseCourse.activeSelf);
    }

    private IEnumerator ShowCourseLockedPrompt()
    {
        CourseLockedPrompt.gameObject.SetActive(true);
        CourseLockedPrompt.alpha = 1f;

        RealTimer timer = new RealTimer(1f);
        while (!timer.Expired)
        {
            yield return true;
        }

        timer.Start(0.5f);
        while (!timer.Expired)
        {
            yield return true;
            CourseLockedPrompt.alpha = 1f - timer.ElapsedFraction;
        }

        CourseLockedPrompt.gameObject.SetActive(false);
    }

    public bool CanShowMapUI()
    {
        return !MPScreen.activeSelf;
    }

    public void OnShowMapUI(SceneSelection selector, MenuCamera menuCamera)
    {
        if (_showOptions)
        {
            OnToggleOptions();
        }

        int numStars = GameScene.Instance.GameData.GetNumStars();
        if (numStars < selector.Course.StarsRequired && !GameScene.Instance.GameData.HasUnlockedAllByCheat)
        {
            StopGameCoroutine(_courseLockedPromptCoroutine);
            CourseLockedText.text = string.Format(Localization.Get("LOC_Prompt_CourseLocked"), selector.Course.StarsRequired - numStars);
            _courseLockedPromptCoroutine = StartGameCoroutine(ShowCourseLockedPrompt());
            return;
        }

        DismissMPButton.gameObject.SetActive(false);
        DotMenu.gameObject.SetActive(false);
        OptionsButton.gameObject.SetActive(false);

        MasterAudio.PlaySoundAndForget(GameModeScreenAppear);

        _currentSelector = selector;
        _menuCamera = menuCamera;

		if (selector != null && selector.Course != null)
		{
            CourseInfoBackgroundPanel.color = selector.Course.UIBackgroundColor;

			_courseSelectorAppearTime = Time.time;
			bool isChampionshipUnlocked = true;

            int totalPar = 0;
            int numHoles = 0;
			for (int i = 0; i < selector.Course.Holes.Length; ++i)
			{
				if (selector.Course.Holes[i].IsSecret)
				{
					continue;
				}

				numHoles += 1;

				totalPar += selector.Course.Holes[i].Par;
				if (selector.Course.Holes[i].BestScore == 0)
				{
					isChampionshipUnlocked = false;
				}
			}
			if (GameScene.Instance.GameData.HasUnlockedAllByCheat)
			{
				isChampionshipUnlocked = true;
			}

			ChampionshipParText.text = string.Format("{0}", totalPar);
            CourseInfoNumHolesText.text = string.Format("{0}", numHoles);
			FreePlayStarsText.text = string.Format("{0}/{1}", selector.Course.GetNumFreePlayStars(), selector.Course.GetPossibleFreePlayStars());

            bool unlocked = isChampionshipUnlocked;
            FreePlayGroup.SetActive(!GameScene.InMultiplayerGame);
			ChampionshipGroup.SetActive(isChampionshipUnlocked);
			ChampionshipLockedText.gameObject.SetActive(!isChampionshipUnlocked);
			ChampionshipModeText.color = unlocked ? Color.black : TimedModeLockedText.color;
			ChampionshipModeText.gameObject.SetActive(true);
			ChampionshipButton.gameObject.SetActive(isChampionshipUnlocked);
			ChampionshipDisabled.SetActive(!isChampionshipUnlocked);
			if (isChampionshipUnlocked)
			{
				ChampionshipScoreText.text = string.Format(Localization.Get("LOC_BestScore"), selector.Course.BestScore);
                ChampionshipStarsText.text = string.Format("{0}/3", selector.Course.GetNumChampionshipStars());
                Navigation freePlayNav = FreePlayButton.navigation;
                freePlayNav.selectOnDown = ChampionshipButton;
                FreePlayButton.navigation = freePlayNav;
			}
            else
            {
                Navigation freePlayNav = FreePlayButton.navigation;
                freePlayNav.selectOnDown = null;
                FreePlayButton.navigation = freePlayNav;
            }

            if (!selector.Course.CanPlayChampionship)
            {
                ChampionshipLockedText.gameObject.SetActive(false);
                ChampionshipGroup.SetActive(false);
                ChampionshipButton.gameObject.SetActive(false);
                ChampionshipDisabled.SetActive(false);
                ChampionshipModeText.gameObject.SetActive(false);
            }

            //timed mode
            TimedModeGroup.SetActive(!GameScene.InMultiplayerGame && selector.Course.CanPlayChampionship);
            TargetTimeGroup.SetActive(unlocked);
            TargetTimeCourseInfoGroup.SetActive(unlocked);

            TimedModeLockedText.gameObject.SetActive(!unlocked);
            TimedModeText.color = unlocked ? Color.black : TimedModeLockedText.color;
            TimedModeButton.gameObject.SetActive(unlocked);
            TimedModeDisabled.gameObject.SetActive(!unlocked);

            if (unlocked)
            {
                int minutes = Mathf.FloorToInt(selector.Course.BestTime / 60f);
                int seconds = Mathf.FloorToInt(selector.Course.BestTime) - (minutes * 60);
                if (selector.Course.BestTime > 0)
                {
                    BestTimeText.text = string.Format(Localization.Get("LOC_BestTime") + " {0}:{1:00}", minutes, seconds);
                }
                else
                {
                    BestTimeText.text = Localization.Get("LOC_BestTime") + " --:--";
                }

                minutes = Mathf.FloorToInt(selector.Course.TargetTimeBronze / 60f);
                seconds = Mathf.FloorToInt(selector.Course.TargetTimeBronze) - (minutes * 60);
                TargetTimeBronzeText.text = string.Format("{0}:{1:00}", minutes, seconds);

                minutes = Mathf.FloorToInt(selector.Course.TargetTimeSilver / 60f);
                seconds = Mathf.FloorToInt(selector.Course.TargetTimeSilver) - (minutes * 60);
                TargetTimeSilverText.text = string.Format("{0}:{1:00}", minutes, seconds);

                minutes = Mathf.FloorToInt(selector.Course.TargetTimeGold / 60f);
                seconds = Mathf.FloorToInt(selector.Course.TargetTimeGold) - (minutes * 60);
                TargetTimeGoldText.text = string.Format("{0}:{1:00}", minutes, seconds);

                TimedModeStarsText.text = string.Format("{0}/3", selector.Course.GetNumTimedModeStars());
            }
            else
            {
                Navigation championshipNav = ChampionshipButton.navigation;
                championshipNav.selectOnDown = null;
                ChampionshipButton.navigation = championshipNav;
            }

			CourseCanvasGroup.alpha = 0f;
			CourseCanvasGroup.gameObject.SetActive(true);

			View.DeselectAllButtons();
			if (InputHelper.IsUsingGamepad)
			{
				FreePlayButton.Select();
			}
            _coursePanelTargetAlpha = 1f;

			UpdateMapUIPanel();
        }
    }

    private float _courseSelectorAppearTime = 0f;
    private float _coursePanelTargetAlpha = 0f;

    private void UpdateMapUIPanel()
    {
        StartCoroutine(FadeCourseInfo());
    }

    private void OnCourseInfoFinishedSlideOff()
    {
		CourseCanvasGroup.gameObject.SetActive(false);
    }

    private void OnCourseInfoFinishedSlideOn()
    {
    }

    IEnumerator FadeCourseInfo()
    {
        while (_coursePanelTargetAlpha != CourseCanvasGroup.alpha)
        {
            CourseCanvasGroup.alpha = Mathf.MoveTowards(CourseCanvasGroup.alpha, _coursePanelTargetAlpha, Time.unscaledDeltaTime * 3f);
            yield return null;
        }

		if (_coursePanelTargetAlpha == 0f)
		{
			CourseCanvasGroup.gameObject.SetActive(false);
		}
    }

    bool UpdateCourseInfoFade()
    {
        if (_coursePanelTargetAlpha != CourseCanvasGroup.alpha)
        {
            CourseCanvasGroup.alpha = Mathf.MoveTowards(CourseCanvasGroup.alpha, _coursePanelTargetAlpha, Time.unscaledDeltaTime * 3f);
        }
        return _coursePanelTargetAlpha == CourseCanvasGroup.alpha;
    }

    public void OnBack()
    {
        GameUI.PlayButtonSound();
        GameUI.Instance.LoadSceneWithFade(GameScene.Instance.GameData.CourseSelectorScene);
    }

    public void OnToggleQuality()
    {
        LanguagePanel.SetActive(false);
        QualitySettingData.CycleQuality();
        GameData.QualityType = QualitySettingData.QualitySetting;
        GameUI.PlayButtonSound();
        SetQualityIcon();
    }

    private void SetQualityIcon()
    {
        QualityText.text = Localization.Get(QualitySettingData.GetQualityInfo().LocName);
        if (QualitySettingData.QualitySetting == QualitySettingData.Setting.High)
        {
            QualityButton.sprite = HighQualityIconSource;
        }
        else if (QualitySettingData.QualitySetting == QualitySettingData.Setting.Medium)
        {
            QualityButton.sprite = MediumQualityIconSource;
        }
        else
        {
            QualityButton.sprite = LowQualityIconSource;
        }
    }

    public void OnToggleAudio()
    {
        LanguagePanel.SetActive(false);
        GameData.AudioOn = !GameData.AudioOn;
        SetAudioIcon();
        GameScene.UpdateAudioVolume();
        GameUI.PlayButtonSound();
    }

    private void SetAudioIcon()
    {
        AudioButton.sprite = GameData.AudioOn ? AudioOnIconSource : AudioOffIconSource;
    }

    public void OnShowInfo()
    {
        LanguagePanel.SetActive(false);

        StatsPageContents.SetActive(false);
        InfoPanel.SetActive(true);
        for (int i = 0; i < _courseUI.Count; ++i)
        {
            _courseUI[i].gameObject.SetActive(false);
        }
        if (InputHelper.IsUsingGamepad)
        {
            InfoPageBackButton.Select();
        }

        SetAllowExitToHome(false);

        GameUI.PlayButtonSound();
        StarHolder.SetActive(false);

        _lastTimeDraggedCredits = Time.realtimeSinceStartup;
        CreditsText.text = Localization.Get("LOC_CreditsAndroid");
    }

    public void OnCloseInfo()
    {
        if (StatsPageContents.activeSelf)
        {
            InfoPageContents.SetActive(true);
            StatsPageContents.SetActive(false);
            var nav = InfoBackButton.navigation;
            nav.selectOnDown = StatsButton;
            InfoBackButton.navigation = nav;
            if (InputHelper.IsUsingGamepad)
            {
                InfoBackButton.Select();
            }
            StatsButton.gameObject.SetActive(true);
        }
        else
        {
            InfoPanel.SetActive(false);
            for (int i = 0; i < _courseUI.Count; ++i)
            {
                _courseUI[i].gameObject.SetActive(true);
            }

            if (InputHelper.IsUsingGamepad)
            {
                OptionsButton.Select();
            }

            SetAllowExitToHome(true);

            GameUI.PlayButtonSound();
            StarHolder.SetActive(true);
        }
    }

    public void OnShowStats()
    {
        if (InputHelper.IsUsingGamepad)
        {
            InfoBackButton.Select();
        }
        var nav = InfoBackButton.navigation;
        nav.selectOnDown = ResetStatsButton;
        InfoBackButton.navigation = nav;

        InfoPageContents.SetActive(false);
        StatsPageContents.SetActive(true);
        StatsButton.gameObject.SetActive(false);
        CreateStats();
    }

    private void CreateStats()
    {
        if (_stats == null)
        {
            _stats = new List<StatsEntryUI>();
            GameData.StatsData stats = GameScene.Instance.GameData.Stats;
            CreateStat("LOC_Stats_NumShots", stats.NumShots.ToString());
            CreateStat("LOC_Stats_NumPowerShots", stats.NumPowerShots.ToString());
            CreateStat("LOC_Stats_PerfectShotRatio", stats.NumPowerShots > 0 ? string.Format("{0:0.0}%", (float)stats.NumPerfectShots * 100f / (float) stats.NumPowerShots) : "0");
            CreateStat("LOC_Stats_NumPuttsPerHole", stats.HolesWon > 0 ? string.Format("{0:0.0}", (float)stats.NumPutts / (float)stats.HolesWon) : "0");
            int avgScore = stats.HolesWon > 0 ? stats.TotalScoreDiff / stats.HolesWon : 0;
            string avgScoreSign = string.Empty;
            if (avgScore > 0)
                avgScoreSign = "+";
            CreateStat("LOC_Stats_AverageScore", string.Format("{0}{1}",avgScoreSign, avgScore));
            System.TimeSpan time = System.TimeSpan.FromSeconds(stats.TimePlayed);
            CreateStat("LOC_Stats_TimePlayed", string.Format(Localization.Get("LOC_Stats_TimeFormat"), (int)time.TotalHours, time.Minutes, time.Seconds));
        }
    }

    public void ResetStats()
    {
        GameUI.Instance.ShowPopupUI(Localization.Get("LOC_Prompt_ResetData"),
            Localization.Get("LOC_ButtonYes"),
            Localization.Get("LOC_ButtonCancel"),
            ResetData);
    }

    private void ResetData()
    {
        GameScene.Instance.GameData.ResetStats();
        for (int i = _stats.Count - 1; i >= 0; --i)
        {
            Destroy(_stats[i].gameObject);
        }
        _stats = null;
        CreateStats();

        PlayerData.EraseData();
        GameScene.Instance.GameData.ResetData();
        PlayerData.Save();

        int numStars = GameScene.Instance.GameData.GetNumStars();
        StarsText.text = numStars.ToString();

        for (int i = 0; i < _courseUI.Count; ++i)
        {
            _courseUI[i].RefreshLockedStatus();
        }
    }

    private List<StatsEntryUI> _stats;
    private void CreateStat(string stat, string value)
    {
        StatsEntryUI statsEntry = Instantiate<StatsEntryUI>(StatsEntryPrefab);
        statsEntry.name = "stat " + stat;
        _stats.Add(statsEntry);
        statsEntry.transform.parent = StatsGrid.transform;
        statsEntry.transform.localScale = Vector3.one;
        statsEntry.Init(stat, value);
    }

    public void OnToggleLanguage()
    {
        LanguagePanel.SetActive(!LanguagePanel.activeSelf);

        GameUI.PlayButtonSound();
        if (LanguagePanel.activeSelf)
        {
            StartCoroutine(UpdateLanguageNav());
            ShowExtraLeaderboardButtons(false);
        } else {
            UpdateGooglePlayButtons();
        }
    }

    [System.Serializable]
    public class LanguageSprite
    {
        public string Language;
        public Sprite LanguageIconSource;
    }

    public LanguageSprite[] LanguageSprites = new LanguageSprite[0];
    public Image[] OtherLanguageButtonIcons;
    private void SetupLanguagePanel()
    {
        string lang = GameData.Language;
        int idx = 0;
        foreach (LanguageSprite item in LanguageSprites)
        {
            if (item.Language == lang)
            {
                LanguageButton.sprite = item.LanguageIconSource;
            }
            else
            {
                OtherLanguageButtonIcons[idx].sprite = item.LanguageIconSource;
                idx++;
            }
        }
        QualityText.text = Localization.Get(QualitySettingData.GetQualityInfo().LocName);
    }

    private IEnumerator UpdateLanguageNav()
    {
        yield return null;
        foreach (Image otherLanguage in OtherLanguageButtonIcons)
        {
            Button button = otherLanguage.transform.parent.GetComponent<Button>();
            Navigation nav = button.navigation;
            if (nav.mode == Navigation.Mode.Automatic)
            {
                nav.selectOnRight = button.FindSelectableOnRight();
                nav.selectOnLeft = button.FindSelectableOnLeft();

                Selectable up = button.FindSelectableOnUp();
                if (up != null && up.transform.parent == LanguageGridTV)
                {
                    nav.selectOnUp = up;
                }
                else
                {
                    nav.selectOnUp = null;
                }

                Selectable down = button.FindSelectableOnDown();
                if (down != null && down.transform.parent == LanguageGridTV)
                {
                    nav.selectOnDown = down;
                }
                else
                {
                    nav.selectOnDown = null;
                }
                nav.mode = Navigation.Mode.Explicit;
                button.navigation = nav;
            }
        }
    }

    public void OnOtherLanguage1()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(0);
    }

    public void OnOtherLanguage2()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(1);
    }

    public void OnOtherLanguage3()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(2);
    }
    public void OnOtherLanguage4()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(3);
    }
    public void OnOtherLanguage5()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(4);
    }
    public void OnOtherLanguage6()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(5);
    }
    public void OnOtherLanguage7()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(6);
    }
    public void OnOtherLanguage8()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(7);
    }
    public void OnOtherLanguage9()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(8);
    }
    public void OnOtherLanguage10()
    {
        GameUI.PlayButtonSound();
        OnChangedLanguage(9);
    }

    void OnChangedLanguage(int otherLanguageIdx)
    {
        LanguageButton.sprite = OtherLanguageButtonIcons[otherLanguageIdx].sprite;
        otherLanguageIdx = 0;
        foreach (LanguageSprite item in LanguageSprites)
        {
            if (item.LanguageIconSource == LanguageButton.sprite)
            {
                GameData.Language = item.Language;
            }
            else
            {
                OtherLanguageButtonIcons[otherLanguageIdx].sprite = item.LanguageIconSource;
                otherLanguageIdx++;
            }
        }

        if (_stats != null)
        {
            for (int i = _stats.Count - 1; i >= 0; --i)
            {
                _stats[i].UpdateLocalization();
            }
        }

        UpdateCheatUnlockText();
        SetupLanguagePanel();
    }

    private void UpdateCheatUnlockText()
    {
        CheatUnlockText.text = Localization.Get(GameScene.Instance.GameData.HasUnlockedAllByCheat ? "LOC_CheatRemove" : "LOC_CheatUnlock");
    }

    public void OnToggleOptions()
    {
        GameUI.PlayButtonSound();
        ToggleOptions();
    }

    private bool _showOptions = false;
    public static bool InOptionsMenu;

    private void ToggleOptions()
    {
        if (_coursePanelTargetAlpha == 1f)
        {
            OnCancelMapUI();
        }
        float targetSubOptionsY = _showOptions ? OptionsOpenY : OptionsClosedY;
        bool animate = targetSubOptionsY == _currentOptionsY;

        _showOptions = !_showOptions;
        InOptionsMenu = _showOptions;
        OptionsButton.image.color = new Color(1f, 1f, 1f, 1f);

        LanguagePanel.SetActive(false);

        UpdateGooglePlayButtons();

        if (animate)
        {
            StartCoroutine(AnimateSubOptions());
        }
    }

    public float OptionsClosedY = 120f;
    public float OptionsOpenY = 21f;

    public void OnLeaderboardButton() {
        GameUI.PlayButtonSound();
        if (SocialConfig.IsConnected()) {
            SocialConfig.Disconnect();
        } else {
            SocialConfig.Connect(false);
        }
        EventSystem.current.SetSelectedGameObject(null);
        LanguagePanel.SetActive(false);
    }

    public void OnLeaderboardSubButton1() {
        ShowLeaderboard();
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void OnLeaderboardSubButton2() {
        ShowAchievements();
        EventSystem.current.SetSelectedGameObject(null);
    }

    private void ShowExtraLeaderboardButtons(bool show) {
        _extraLeaderboardsButtonsOpened = show;
        LeaderboardSubButton1.gameObject.SetActive(show);
        LeaderboardSubButton2.gameObject.SetActive(show);
        if (!show) {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public void ShowLeaderboard() {
        SocialConfig.ShowLeaderboards();
    }

    public void ShowAchievements() {
        SocialConfig.ShowAchievements();
    }

    public void ResetAchievements() {
        SocialConfig.ResetAchievements();
    }

    public void CheatUnlockCourses()
    {
        if (GameScene.Instance.GameData.HasUnlockedAllByCheat)
        {
            CheatRemove();
        }
        else
        {
            GameUI.Instance.LoadSceneWithFade(GameScene.Instance.GameData.CheatUnlockScene);
        }
    }
    public void CheatRemove()
    {
        GameScene.Instance.GameData.HasUnlockedAllByCheat = false;
        GameUI.Instance.LoadSceneWithFade(GameScene.Instance.GameData.CourseSelectorScene);
    }

    private IEnumerator EnableOptionsButton()
    {
        yield return null;
        if (_inCourseSelector && _coursePanelTargetAlpha < 0.5f)
        {
            OptionsButton.gameObject.SetActive(true);
        }        
    }

    public bool CanClickOnTerrain()
    {
        return !SubOptions.gameObject.activeSelf && !OptionsButtonHighlighted() && 
            !IsButtonHighlighted(MPButton) && 
            (!_inCourseSelector || OptionsButton.gameObject.activeSelf);
    }
    private float _currentOptionsY = 0f;
    private IEnumerator AnimateSubOptions()
    {
        float origY = _currentOptionsY;
        float targetSubOptionsY = OptionsOpenY;
        float origRot = this.OptionsIcon.rectTransform.localEulerAngles.z;
        if (origRot > 180f) {
            origRot -= 360f;
        }
        float targetRot = _showOptions ? -45 : 0;
        
        float lerp = 0f;
        SubOptions.gameObject.SetActive(true);
        if (_showOptions) {
            OptionsButton.gameObject.SetActive(true);
        }
        SetAllowExitToHome(_showOptions);
        if (InputHelper.IsUsingGamepad)
        {
            OptionsButton.Select();
        }
        MPButton.gameObject.SetActive(false);
        BlurOptimized blur = FindObjectOfType<BlurOptimized>();
        if (blur != null)
        {
            blur.enabled = true;
        }

        if (_showOptions)
        {
            MPChooseCourse.SetActive(false);
        }
        
        do
        {
            float desiredSubOptionsY = _showOptions ? OptionsOpenY : OptionsClosedY;
            if (targetSubOptionsY != desiredSubOptionsY)
            {
                lerp = 0f;
                origY = _currentOptionsY;
                targetSubOptionsY = desiredSubOptionsY;
            }

            lerp = Mathf.MoveTowards(lerp, 1f, TimeHelper.RealTime.DeltaTime * 3f);
            this.OptionsIcon.rectTransform.localEulerAngles = new Vector3(0f, 0f, 
                Mathf.Lerp(origRot, targetRot, lerp));
            _currentOptionsY = iTween.FloatInterp(origY, targetSubOptionsY, lerp, iTween.EaseType.easeInOutCubic);
            Vector2 pos = SubOptions.anchoredPosition;
            pos.y = _currentOptionsY;
            SubOptions.anchoredPosition = pos;
            blur.blurSize = Mathf.Lerp(blur.blurSize, _showOptions || _mpScreenActive ? 2f : 0f, lerp);
            this.CourseUIParent.alpha = Mathf.Lerp(0f, 1f, _showOptions ? 1f - lerp : lerp);
            yield return null;
        } while (_currentOptionsY != targetSubOptionsY);
        OptionsButton.image.color = new Color(1f, 1f, 1f, _showOptions ? 1f : 0.5f);
        blur.enabled = _showOptions || _mpScreenActive;
        this.CourseUIParent.alpha = _showOptions || _mpScreenActive ? 0f : 1f;

        SubOptions.gameObject.SetActive(targetSubOptionsY == OptionsOpenY);
        if (!SubOptions.gameObject.activeSelf)
        {
            if (OptionsButtonHighlighted())
            {
                DeselectAllButtons();
            }
            if (CourseCanvasGroup.gameObject.activeSelf)
            {
                if (InputHelper.IsUsingGamepad)
                {
                    FreePlayButton.Select();
                }
                OptionsButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if (InputHelper.IsUsingGamepad)
            {
                OptionsButton.Select();
            }
        }

        if (GameScene.InPassAndPlay || GameScene.InOnlineGame)
        {
            if (!_showOptions)
            {
                MPChooseCourse.SetActive(true);
            }
        }
        MPButton.gameObject.SetActive(_showOptions == false && _canShowMP && !MPChooseCourse.activeSelf);
    }

    public Button ShowTouchesButton;
    public Button HideTouchesButton;
    public Button InfoBackButton;
    public Button PrivacyButton;
    public Button SupportButton;
    public Button ResetStatsButton;
    public Button CheatUnlockButton;
    public Button ResetAchievementsButton;
    public void OnShowTouches()
    {
        GameUI.Instance.EnableTouchIndicators();
        ShowTouchesButton.gameObject.SetActive(false);
        HideTouchesButton.gameObject.SetActive(true);
        if (InputHelper.IsUsingGamepad)
        {
            HideTouchesButton.Select();
        }

        UpdateInfoPageNav();
    }

    public void OnHideTouches()
    {
        GameUI.Instance.DisableTouchIndicators();
        ShowTouchesButton.gameObject.SetActive(true);
        HideTouchesButton.gameObject.SetActive(false);
        if (InputHelper.IsUsingGamepad)
        {
            ShowTouchesButton.Select();
        }

        UpdateInfoPageNav();
    }

    private void UpdateInfoPageNav()
    {
        var nav = CheatUnlockButton.navigation;
        nav.selectOnLeft = GameUI.Instance.ShowingTouches ? HideTouchesButton : ShowTouchesButton;
        CheatUnlockButton.navigation = nav;

        nav = PrivacyButton.navigation;
        nav.selectOnDown = GameUI.Instance.ShowingTouches ? HideTouchesButton : ShowTouchesButton;
        PrivacyButton.navigation = nav;

        nav = ShowTouchesButton.navigation;
        nav.selectOnRight = GameData.ShownRiskyTutorial ? CheatUnlockButton : null;
        ShowTouchesButton.navigation = HideTouchesButton.navigation = nav;
    }

    private void SelectDotMenuItem(int index)
    {
        MenuCamera.Instance.SelectRestDataItem(index);
    }

    public void SetSelectedDotMenuItem(int index)
    {
        DotMenu.SetSelectedIndex(index);
    }

    public void OnPrivacyPolicy()
    {
        Application.OpenURL("http://studio.example/privacy.html");
    }

    public void OnSupport()
    {
        Application.OpenURL("http://studio.example/support.html");
    }

    public void OnMultiplayerPressed()
    {
        GameUI.PlayButtonSound();

        if (GameScene.InMultiplayerGame || _mpScreenActive || MPChooseCourse.activeSelf)
        {
            GameScene.InPassAndPlay = false;
            GameScene.InOnlineGame = false;
            GameScene.WatchingReplay = false;
            DismissMPButton.gameObject.SetActive(true);
            DismissMP();
            MPChooseCourse.SetActive(false);
            UpdateGameType();
            OnCancelMapUI();
            OptionsButton.gameObject.SetActive(true);
        }
        else
        {
            MPGamesListGroup.SetActive(true);
            DotMenu.gameObject.SetActive(false);
            StarHolder.SetActive(false);
            MPScreen.SetActive(true);
            MPGameInfoGroup.SetActive(true);
            MPGameInfoContentsGroup.SetActive(false);
            GetMatchInfoPrompt.text = Localization.Get("LOC_MultiplayerMatchInfoPrompt");
            _mpScreenActive = true;
            MPChooseModeGroup.SetActive(true);
            MPChooseNumPlayersGroup.SetActive(false);
            if (_showOptions)
            {
                ToggleOptions();
            }
            OptionsButton.gameObject.SetActive(false);

            StartCoroutine(AnimateMPScreen());
            MPChooseCourse.SetActive(false);
            GameScene.InPassAndPlay = false;
            GameScene.InOnlineGame = false;
            GameScene.WatchingReplay = false;
            UpdateGameType();
            OnCancelMapUI();
            DismissMPButton.gameObject.SetActive(true);
    		MPButton.gameObject.SetActive(false);

            RefreshMatches();

            DeselectAllButtons();
            DismissMPButton.Select();
        }
    }

    public void RefreshMatches()
    {
        for (int i = 0; i < _mpGameButtons.Count; ++i)
        {
            Destroy(_mpGameButtons[i].gameObject);
        }
        _mpGameButtons.Clear();
        MPGameInfoContentsGroup.SetActive(false);
        GetMatchInfoPrompt.text = Localization.Get("LOC_MultiplayerMatchInfoPrompt");
        if (SocialConfig.IsConnected())
        {
            MPGamesSpinner.SetActive(true);
            RefreshMatchesButton.gameObject.SetActive(false);
            Multiplayer.LoadMatches();
        }
        else
        {
            MPGamesSpinner.SetActive(false);
        }
    }

    public void OnDismissMultiplayer()
    {
        GameUI.PlayButtonSound();
        GameScene.Instance.InChampionshipMode = false;
        GameScene.InOnlineGame = false;
        DismissMP();
        DismissMPButton.gameObject.SetActive(false);

        MPButton.gameObject.SetActive(true);
        MPChooseCourse.SetActive(false);
        GameScene.InOnlineGame = 
        GameScene.InPassAndPlay = false;
    }

    private void DismissMP()
    {
        _mpScreenActive = false;
        DeselectAllButtons();
        StartCoroutine(AnimateMPScreen());
        MPScreen.SetActive(false);
        MPGameInfoGroup.SetActive(false);
        DotMenu.gameObject.SetActive(true);
        StarHolder.SetActive(true);

        MPButton.gameObject.SetActive(!MPChooseCourse.activeSelf);
    }

    private IEnumerator AnimateMPScreen()
    {
        BlurOptimized blur = FindObjectOfType<BlurOptimized>();
        if (blur != null)
        {
            blur.enabled = true;
        }
        float targetBlur = _mpScreenActive ? 2f : 0f;
        do
        {
            yield return null;
            targetBlur = _mpScreenActive ? 2f : 0f;
            blur.blurSize = Mathf.MoveTowards(blur.blurSize, targetBlur, TimeHelper.RealTime.DeltaTime * 5f);
        } while (blur.blurSize != targetBlur);
        blur.enabled = _mpScreenActive;
        this.CourseUIParent.alpha = _mpScreenActive ? 0f : 1f;

        if (!_mpScreenActive)
        {
            OptionsButton.gameObject.SetActive(true);
        }
    }

    private void UpdateGameType()
    {
        if (GameScene.InPassAndPlay)
        {
            MPGameTypeText.text = Localization.Get("LOC_MultiplayerOfflineActive");
        }
        else if (GameScene.InOnlineGame)
        {
            MPGameTypeText.text = Localization.Get("LOC_MultiplayerOnlineActive");
        }
    }

    #region button pressed callbacks
    public void OnOfflinePlayPressed()
    {
        GameUI.PlayButtonSound();
        GameScene.InPassAndPlay = true;
        GameScene.InOnlineGame = false;
        GameScene.WatchingReplay = false;
        MPChooseModeGroup.SetActive(false);
        MPChooseNumPlayersGroup.SetActive(true);
        MPGameInfoGroup.SetActive(false);
        UpdateGameType();
        MPGamesListGroup.SetActive(false);
        DismissMPButton.gameObject.SetActive(true);
    }

    public void On1PlayersChosen()
    {
        GameUI.PlayButtonSound();
		GameScene.NumPlayers = 1;
        MPChooseCourse.SetActive(true);
        DotMenu.gameObject.SetActive(true);
        StarHolder.SetActive(true);
        DismissMP();
    }

    public void On2PlayersChosen()
    {
        GameUI.PlayButtonSound();
        GameScene.NumPlayers = 2;
        MPChooseCourse.SetActive(true);
        DotMenu.gameObject.SetActive(true);
        StarHolder.SetActive(true);
        DismissMP();
    }

    public void On3PlayersChosen()
    {
        GameUI.PlayButtonSound();
        GameScene.NumPlayers = 3;
        MPChooseCourse.SetActive(true);
        DotMenu.gameObject.SetActive(true);
        StarHolder.SetActive(true);
        DismissMP();
    }

    public void On4PlayersChosen()
    {
        GameUI.PlayButtonSound();
        GameScene.NumPlayers = 4;
        MPChooseCourse.SetActive(true);
        DotMenu.gameObject.SetActive(true);
        StarHolder.SetActive(true);
        DismissMP();
    }

    public void OnOnlinePlayPressed()
    {
		Multiplayer.StartMatch();
        GameUI.PlayButtonSound();
    }
    #endregion

    private void OnMatchDataLoaded()
    {
        for (int i = 0; i < _mpGameButtons.Count; ++i)
        {
            Destroy(_mpGameButtons[i].gameObject);
        }
        _mpGameButtons.Clear();
        MPGamesSpinner.SetActive(false);
        RefreshMatchesButton.gameObject.SetActive(true);

        int count = Multiplayer.Matches.Count;
        for (int i = 0; i < count; ++i)
        {
            MPGameButton matchBtn = Instantiate<MPGameButton>(MPGameButtonPrefab);
            matchBtn.transform.SetParent(MPGamesHolder.transform, false);
            matchBtn.transform.localPosition = Vector3.zero;
            matchBtn.transform.localScale = Vector3.one;
            _mpGameButtons.Add(matchBtn);
            matchBtn.Init(Multiplayer.Matches[i]);
        }

        if (!string.IsNullOrEmpty(Multiplayer.MatchIdToAutoPlay))
        {
            for (int i = 0; i < count; ++i)
            {
                MatchData data = Multiplayer.Matches[i];
                if (data != null && data.Match != null)
                {
                    if (data.Match.Id == Multiplayer.MatchIdToAutoPlay)
                    {
                        if (data.IsLocalPlayerTurn)
                        {
                            if (data.Match.Status == UM_TBM_MatchStatus.ACTIVE)
                            {
                                PlayMatch(data);
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    private void OnMatchBeginUpdating()
    {
        MPGameInfoContentsGroup.SetActive(false);
        GetMatchInfoPrompt.text = Localization.Get("LOC_MultiplayerMatchInfoPrompt");
        MPGamesSpinner.SetActive(true);
        for (int i = 0; i < _mpGameButtons.Count; ++i)
        {
            Destroy(_mpGameButtons[i].gameObject);
        }
        _mpGameButtons.Clear();
    }

    private void OnMatchFound(MatchData match)
    {
        if (match.Match.Status == UM_TBM_MatchStatus.COMPLETE)
        {
            return;
        }
        if (match.HasData())
        {
            if (!match.IsLocalPlayerTurn)
            {
                return;
            }
            PlayMatch(match);
        }
        else
        {
            if (match.Match.Data != null && match.Match.Data.Length > 0)
            {
                return;
            }
            MPChooseCourse.SetActive(true);
            GameScene.InOnlineGame = true;
            GameScene.InPassAndPlay = false;
            DismissMP();
            UpdateGameType();
            GameScene.Instance.InChampionshipMode = true;
            GameScene.Instance.GameData.StartChampMode();
            Multiplayer.CurrentMatch = match;
            DotMenu.gameObject.SetActive(true);
            StarHolder.SetActive(true);
            DismissMPButton.gameObject.SetActive(true);
        }
    }

    private void OnShowMatchInfo(MatchData match, MPGameButton button)
    {
        _selectedMatch = match;
        for (int i = 0; i < _mpGameButtons.Count; ++i)
        {
            ColorBlock block = _mpGameButtons[i].Button.colors;
            if (_mpGameButtons[i] == button)
            {
                block.normalColor = _mpGameButtons[i].SelectedColor;
            }
            else
            {
                block.normalColor = _mpGameButtons[i].NormalColor;
            }
            _mpGameButtons[i].Button.colors = block;
        }

        MPGameInfoContentsGroup.SetActive(true);

        match.CopyIntoPlayerInfo();

        YourMPGameParBoard.ShowTotalScores = true;
        TheirMPGameParBoard.ShowTotalScores = true;

        if (match.Course == -1 || match.Course >= GameScene.Instance.GameData.Courses.Length)
        {
            YourMPGameParBoard.gameObject.SetActive(false);
            TheirMPGameParBoard.gameObject.SetActive(false);
        }
        else
        {
            YourMPGameParBoard.gameObject.SetActive(true);
            TheirMPGameParBoard.gameObject.SetActive(true);
            YourMPGameParBoard.UpdateForPlayerCourse(
                match.PlayerData[match.LocalPlayerIdx].Player,
                GameScene.Instance.GameData.Courses[match.Course]);
            if (!match.WaitForOpponent && match.NumPlayers > 1)
            {
                TheirMPGameParBoard.UpdateForPlayerCourse(
                    match.PlayerData[match.OpponentPlayerIdx].Player,
                    GameScene.Instance.GameData.Courses[match.Course]);
            }
            else
            {
                //dummy information since the match has not yet started
                PlayerInfo playerInfo = new PlayerInfo();
                playerInfo.PlayerName = "...";
                CourseData course = GameScene.Instance.GameData.Courses[match.Course];
                foreach (HoleData hole in course.Holes)
                {
                    hole.ScoreThisRound = 0;
                }

                TheirMPGameParBoard.UpdateForPlayerCourse(playerInfo, course);
            }
        }

        if (_selectedMatch.IsLocalPlayerTurn && !_selectedMatch.HasData())
        {
            GetMatchInfoPrompt.text = Localization.Get("LOC_MultiplayerChooseCourse");
            MPMatchNameText.text = Localization.Get("LOC_MultiplayerMatchInfo");
        }
        else
        {
            GetMatchInfoPrompt.text = string.Empty;
            if (match.Course == -1 || match.Course >= GameScene.Instance.GameData.Courses.Length)
            {
                MPMatchNameText.text = Localization.Get("LOC_MultiplayerMatchInfo");
            }
            else
            {
                MPMatchNameText.text = Localization.Get(GameScene.Instance.GameData.Courses[match.Course].Name);
            }
        }

        if (_selectedMatch.Match != null && _selectedMatch.Match.Status == UM_TBM_MatchStatus.COMPLETE)
        {
            WaitForMatchButton.gameObject.SetActive(false);
            PlayMatchButton.gameObject.SetActive(false);
        }
        else if (_selectedMatch.Match != null && _selectedMatch.Match.Competitor != null && _selectedMatch.Match.Competitor.Outcome == UM_TBM_Outcome.LOSS)
        {
            WaitForMatchButton.gameObject.SetActive(false);
            PlayMatchButton.gameObject.SetActive(false);
        }
        else if (!_selectedMatch.IsLocalPlayerTurn || (!_selectedMatch.HasData() && _selectedMatch.Course != -1))
        {
            WaitForMatchButton.gameObject.SetActive(true);
            PlayMatchButton.gameObject.SetActive(false);
        }
        else
        {
            WaitForMatchButton.gameObject.SetActive(false);
            PlayMatchButton.gameObject.SetActive(true);
        }
    }

    public void OnPlayMatch()
    {
        PlayMatch(_selectedMatch);
    }

    private void PlayMatch(MatchData match)
    {
        if (match != null)
        {
            if (match.Match.IsLocalPlayerTurn)
            {
                GameScene.Instance.InChampionshipMode = true;
                GameScene.Instance.GameData.StartChampMode();

                if (!match.HasData())
                {
                    if (Multiplayer.OnMatchFound != null)
                    {
                        Multiplayer.OnMatchFound(match);
                    }
                }
                else
                {
                    if (match.Course >= GameScene.Instance.GameData.Courses.Length || !GameScene.Instance.GameData.Courses[match.Course].CanPlayChampionship)
                    {
                        GameUI.Instance.ShowPopupUI(Localization.Get("LOC_MultiplayerIncompatible"),
                        "LOC_ButtonYes", "LOC_ButtonOK");
                    }
                    else
                    {
                        CourseData course = GameScene.Instance.GameData.Courses[match.Course];
                        int idx = match.NextHoleToPlay - 1;
                        if (idx >= 9)
                        {
                            return;
                        }
                        GameScene.InOnlineGame = true;
                        GameScene.InPassAndPlay = false;
                        GameScene.Instance.InChampionshipMode = true;
                        Multiplayer.PlayMatch(match);
                        if (idx > 0)
                        {
                            if (match.PlayerData[match.LocalPlayerIdx].Turns[idx].Score == 0 &&
                                match.PlayerData[match.OpponentPlayerIdx].Turns[idx].Score > 0)
                            {
                                //if we haven't finished this round, play the last round the opponent finished instead
                                GameScene.CurrentPlayerIdx = Multiplayer.CurrentMatch.OpponentPlayerIdx;
                                GameScene.WatchingReplay = true;
                                idx -= 1;
                            }
                        }
                        else
                        {
                            if (match.PlayerData[match.OpponentPlayerIdx].Turns[0].Score > 0)
                            {
                                //if we haven't finished this round, play the last round the opponent finished instead
                                GameScene.CurrentPlayerIdx = Multiplayer.CurrentMatch.OpponentPlayerIdx;
                                GameScene.WatchingReplay = true;
                            }
                        }
                        GameUI.Instance.LoadSceneWithFade(course.Holes[idx].Scene);
                    }
                }
            }
        }
    }

    public void OnQuitMatch()
    {
        if (_selectedMatch != null)
        {
            GameUI.Instance.ShowPopupUI(Localization.Get("LOC_MultiplayerQuitMatch"),
            "LOC_ButtonYes", "LOC_ButtonNo",
            QuitGame);
        }
    }

    private void QuitGame()
    {
        if (_selectedMatch.Match.IsLocalPlayerTurn)
        {
            _selectedMatch.Match.QuitInTurn(_selectedMatch.Match.Competitor);
        }
        else
        {
            _selectedMatch.Match.QuitOutOfTurn();
        }
        _selectedMatch.Match.Remove();

        StartCoroutine(WaitToRefreshMatches());

    }

    private IEnumerator WaitToRefreshMatches()
    {
        yield return new WaitForSecondsRealtime(0.3f);
        RefreshMatches();
    }

	public void OnMiscButtonPressed()
	{
		if (SocialConfig.IsConnected())
		{
			SocialConfig.Disconnect();
		}
		else
		{
			SocialConfig.Connect(false);
		}
        EventSystem.current.SetSelectedGameObject(null);
	}

	private void OnConnectionStatusChanged()
	{
        PlayOnlineButton.interactable = SocialConfig.IsConnected();
        var nav = DismissMPButton.navigation;
        nav.selectOnDown = SocialConfig.IsConnected() ? PlayOnlineButton : PlayOfflineButton;
        DismissMPButton.navigation = nav;
        PlayOnlineButtonGroup.alpha = SocialConfig.IsConnected() ? 1f : 0.5f;
		AwaitingConnectionText.gameObject.SetActive(!SocialConfig.IsConnected());
        if (SocialConfig.IsConnected() && _mpScreenActive)
        {
            StartCoroutine(WaitToRefreshMatches());
        }

        UpdateGooglePlayButtons();
	}
    
    private void UpdateGooglePlayButtons()
    {
        LeaderboardButtonImage.sprite = SocialConfig.IsConnected() ? GooglePlayConnectedIconSource : GooglePlayDisconnectIconSource;
        if (SocialConfig.IsConnected()) {
            ShowExtraLeaderboardButtons(true);
        } else {
            ShowExtraLeaderboardButtons(false);
        }
    }
    public Button LeaderboardButton;
    public Button LeaderboardSubButton1;
    public Button LeaderboardSubButton2;
    public Button MiscButton;
    public Image MiscButtonImage;
    public Image LeaderboardButtonImage;
    private bool _extraLeaderboardsButtonsOpened = false;

    private static int _desiredCourseIdx = 0;
    private bool _canShowMP = false;
}
