/*
 * Drives the course selector's options menu through a scripted GameHost and checks the scene
 * objects and static flags each step changes. Most tests start from OpenOptions, which loads the
 * selector and presses the options toggle. Commands such as press, tap, frames, key and show then
 * go to host.Run, and the tests assert on MapSelectorView fields or on the text that show returns.
 * Tests that pass the same data folder reload the selector from it, so a choice is checked after
 * it has been saved rather than only in memory.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>
/// The options menu of the course selector: sub-options, quality, audio, language, info and
/// stats, reset, touch indicators, privacy and support, sign-in and the back key.
/// </summary>
public class OptionsTests
{
    /// <summary>
    /// Looked up on every access instead of being cached, so after a test reloads the selector it
    /// returns the view of the newly loaded scene.
    /// </summary>
    private static MapSelectorView Map
    {
        get { return Object.FindObjectOfType<MapSelectorView>(); }
    }

    /// <summary>
    /// A null dataFolder is passed on to World.ToCourseSelector as it is. The 30 frames let the
    /// menu reach its open position, which the first test compares exactly against OptionsOpenY.
    /// </summary>
    private static GameHost OpenOptions(string dataFolder = null)
    {
        GameHost host = World.ToCourseSelector(dataFolder);
        host.Run("press MapSelectorView.OnToggleOptions", "frames 30");
        return host;
    }

    /// <summary>
    /// Passing true also collects inactive cards, so a hidden card makes this false. With no cards
    /// at all it returns true.
    /// </summary>
    private static bool CardsActive()
    {
        foreach (CourseUI3D card in Map.CourseUIParent.GetComponentsInChildren<CourseUI3D>(true))
        {
            if (!card.gameObject.activeSelf)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true at the first card whose locked group is active. The reset test checks it before
    /// and after erasing progress.
    /// </summary>
    private static bool AnyCourseLocked()
    {
        foreach (CourseUI3D card in Map.CourseUIParent.GetComponentsInChildren<CourseUI3D>(true))
        {
            if (card.LockedGroup.activeSelf)
            {
                return true;
            }
        }
        return false;
    }

    [Fact]
    public void OptionsButtonOpensTheSubOptionsOverTheBlurAndClosesThem()
    {
        GameHost host = OpenOptions();
        MapSelectorView map = Map;
        BlurOptimized blur = Object.FindObjectOfType<BlurOptimized>();
        Assert.True(map.SubOptions.gameObject.activeSelf);
        Assert.Equal(map.OptionsOpenY, map.SubOptions.anchoredPosition.y);
        Assert.True(blur.enabled);
        Assert.Equal(2f, blur.blurSize);
        // Alpha 0 means the course cards are faded out behind the blurred menu.
        Assert.Equal(0f, map.CourseUIParent.alpha);
        Assert.True(MapSelectorView.InOptionsMenu);

        // Pressing the same toggle again closes the menu. The show text then lists the first
        // course's name again.
        string shown = host.Run("press MapSelectorView.OnToggleOptions", "frames 30", "show");
        Assert.False(map.SubOptions.gameObject.activeSelf);
        Assert.Equal(map.OptionsClosedY, map.SubOptions.anchoredPosition.y);
        Assert.False(blur.enabled);
        Assert.False(MapSelectorView.InOptionsMenu);
        Assert.Contains("NameText: Green Valley", shown);
    }

    [Fact]
    public void WhileTheOptionsAreOpenATapOpensNoCourse()
    {
        GameHost host = OpenOptions();
        // The centre tap comes after the dot menu press. The course canvas staying inactive shows
        // that the open options menu kept the tap from opening a course.
        host.Run("press DotMenuButton.OnButtonPressed 0", "frames 30", "tap 640 360", "frames 30");
        Assert.False(Map.CourseCanvasGroup.gameObject.activeSelf);
    }

    [Fact]
    public void QualityCyclesAndTheBallAndCameraShowItsShadows()
    {
        // A fresh folder starts at Medium. One toggle gives High, and a second toggle, after
        // reloading the same folder, gives Low.
        string folder = World.NewDataFolder();
        GameHost host = OpenOptions(folder);
        MapSelectorView map = Map;
        Assert.Equal("Medium", map.QualityText.text);
        host.Run("press MapSelectorView.OnToggleQuality");
        Assert.Equal(QualitySettingData.Setting.High, GameData.QualityType);
        Assert.Equal("High", map.QualityText.text);
        Assert.Same(map.HighQualityIconSource, map.QualityButton.sprite);

        // Loading the first hole from the same folder shows that the chosen quality reaches the
        // ball's fake shadow and the aim arc's shadow projector.
        World.ToFirstHole(folder);
        PlayerCamera rig = Object.FindObjectOfType<PlayerCamera>();
        Assert.True(rig.Ball.FakeShadow.gameObject.activeSelf);
        Assert.True(rig.ArcLineShadowProjector.gameObject.activeSelf);

        host = OpenOptions(folder);
        map = Map;
        host.Run("press MapSelectorView.OnToggleQuality");
        Assert.Equal("Low", map.QualityText.text);
        Assert.Same(map.LowQualityIconSource, map.QualityButton.sprite);

        World.ToFirstHole(folder);
        rig = Object.FindObjectOfType<PlayerCamera>();
        Assert.False(rig.Ball.FakeShadow.gameObject.activeSelf);
        Assert.False(rig.ArcLineShadowProjector.gameObject.activeSelf);
    }

    [Fact]
    public void AudioSwitchesOffTheMixerAndStaysOffNextRun()
    {
        string folder = World.NewDataFolder();
        GameHost host = OpenOptions(folder);
        Assert.False(MasterAudio.MixerMuted);
        host.Run("press MapSelectorView.OnToggleAudio");
        Assert.True(MasterAudio.MixerMuted);
        Assert.Same(Map.AudioOffIconSource, Map.AudioButton.sprite);

        // The flag is cleared by hand before the reload, so finding it set again proves the muted
        // state came back from the saved data.
        MasterAudio.MixerMuted = false;
        World.ToCourseSelector(folder);
        Assert.True(MasterAudio.MixerMuted);
        Assert.Same(Map.AudioOffIconSource, Map.AudioButton.sprite);
    }

    [Fact]
    public void ChoosingALanguageSwitchesTheTextsOnScreenAndIsKept()
    {
        string folder = World.NewDataFolder();
        GameHost host = OpenOptions(folder);
        MapSelectorView map = Map;
        // Info and stats are opened first so the stat names, the unlock text and the quality text
        // are on screen when the language changes.
        host.Run("press MapSelectorView.OnShowInfo", "press MapSelectorView.OnShowStats", "press MapSelectorView.OnToggleLanguage");
        Assert.True(map.LanguagePanel.activeSelf);
        Assert.Equal("English", map.LanguageButton.sprite.name);
        // The current language's icon sits on LanguageButton and the others on
        // OtherLanguageButtonIcons. Picking the first other language swaps the two icons.
        Assert.Equal("French", map.OtherLanguageButtonIcons[0].sprite.name);

        string shown = host.Run("press MapSelectorView.OnOtherLanguage1", "show");
        Assert.Equal("French", map.LanguageButton.sprite.name);
        Assert.Equal("English", map.OtherLanguageButtonIcons[0].sprite.name);
        Assert.Contains("StatName: Coups\n", shown);
        Assert.Contains("CheatUnlockText: Débloquer tous les parcours", shown);
        Assert.Contains("QualityText: Moyenne", shown);

        // Each OnCloseInfo press backs out one level, first from stats and then from info, before
        // the options close.
        shown = host.Run("press MapSelectorView.OnCloseInfo", "press MapSelectorView.OnCloseInfo",
            "press MapSelectorView.OnToggleOptions", "frames 30", "show");
        Assert.Contains("NameText: Vallée Verte", shown);
        // A fresh load from the folder still shows the course name in the chosen language, so the
        // choice was saved.
        Assert.Contains("NameText: Vallée Verte", World.ToCourseSelector(folder).Run("show"));
    }

    [Fact]
    public void InfoShowsTheScrollingCreditsAndStatsAndClosesStepByStep()
    {
        GameHost host = OpenOptions();
        MapSelectorView map = Map;
        string shown = host.Run("press MapSelectorView.OnShowInfo", "show");
        Assert.Contains("CreditsText: Design, code and art by the studio. Thanks for playing!", shown);
        Assert.False(CardsActive());
        // The credits' ScrollRect is taken from the parent of CreditsText.
        ScrollRect scroll = map.CreditsText.transform.parent.GetComponent<ScrollRect>();
        Assert.Equal(ScrollRect.MovementType.Elastic, scroll.movementType);
        // After 90 frames the credits scroll by themselves at 45 units a second with unrestricted
        // movement. A tap hands control back and restores elastic movement.
        host.Run("frames 90");
        Assert.Equal(45f, scroll.velocity.y);
        Assert.Equal(ScrollRect.MovementType.Unrestricted, scroll.movementType);
        host.Run("tap 640 360");
        Assert.Equal(ScrollRect.MovementType.Elastic, scroll.movementType);

        shown = host.Run("press MapSelectorView.OnShowStats", "show");
        Assert.Contains("StatName: Shots\nStatValue: 0\n", shown);
        Assert.Contains("StatName: Time played\nStatValue: 0h 00m 00s\n", shown);
        // The stats grid holds six rows, and the stats button hides while they show.
        Assert.Equal(6, map.StatsGrid.transform.childCount);
        Assert.False(map.StatsButton.gameObject.activeSelf);

        // The first close only leaves stats for the info page and brings the stats button back.
        // The second close shuts the info panel and shows the course cards again.
        host.Run("press MapSelectorView.OnCloseInfo");
        Assert.True(map.InfoPageContents.activeSelf);
        Assert.False(map.StatsPageContents.activeSelf);
        Assert.True(map.StatsButton.gameObject.activeSelf);
        Assert.True(map.InfoPanel.activeSelf);

        host.Run("press MapSelectorView.OnCloseInfo");
        Assert.False(map.InfoPanel.activeSelf);
        Assert.True(CardsActive());
    }

    [Fact]
    public void StatsShowRatiosAveragesAndTimePlayed()
    {
        GameHost host = OpenOptions();
        // Stats are written straight into the live data before the page opens, so the page formats
        // them on display.
        GameData.StatsData stats = GameScene.Instance.GameData.Stats;
        stats.NumShots = 12;
        stats.NumPowerShots = 4;
        stats.NumPerfectShots = 1;
        stats.NumPutts = 5;
        stats.HolesWon = 2;
        stats.TotalScoreDiff = 3;
        stats.TimePlayed = 3725f;
        string shown = host.Run("press MapSelectorView.OnShowInfo", "press MapSelectorView.OnShowStats", "show");
        Assert.Contains("StatName: Shots\nStatValue: 12\n", shown);
        Assert.Contains("StatName: Power shots\nStatValue: 4\n", shown);
        Assert.Contains("StatValue: 25.0%\n", shown);
        Assert.Contains("StatName: Putts per hole\nStatValue: 2.5\n", shown);
        Assert.Contains("StatName: Average score\nStatValue: +1\n", shown);
        // Time played of 3725 seconds is 3600 + 120 + 5, which is shown as 1h 02m 05s.
        Assert.Contains("StatValue: 1h 02m 05s\n", shown);
    }

    [Fact]
    public void ConfirmingTheResetClearsStatsAndProgress()
    {
        // Progress goes into a fresh folder and is saved, so the reset must clear both the data in
        // memory and the saved copy.
        string folder = World.NewDataFolder();
        World.ToCourseSelector(folder);
        GameData data = GameScene.Instance.GameData;
        // With a best score on every hole of the first course, the test expects no course card to
        // show as locked before the reset.
        foreach (HoleData hole in data.Courses[0].Holes)
        {
            hole.BestScore = 2;
        }
        data.Stats.NumShots = 7;
        data.Courses[0].BestScore = 9;
        data.Courses[0].Holes[3].SecretFound = true;
        PlayerData.Save();

        GameHost host = OpenOptions(folder);
        Assert.False(AnyCourseLocked());
        // ResetStats only asks. After 10 frames the old stats still show beside the confirm popup.
        string shown = host.Run("press MapSelectorView.OnShowInfo", "press MapSelectorView.OnShowStats",
            "press MapSelectorView.ResetStats", "frames 10", "show");
        Assert.DoesNotContain("StarsText: 0\n", shown);
        Assert.Contains("StatName: Shots\nStatValue: 7\n", shown);
        Assert.Contains("Text: Erase all your progress and stats?\nConfirmText: Yes\nCancelText: Cancel\n", shown);

        // Confirming closes the popup and clears stars, stats, course best score, secrets and
        // unlocks at once.
        shown = host.Run("press PopupUI.OnConfirm", "show");
        Assert.False(GameUI.Instance.PopupVisible());
        Assert.Contains("StarsText: 0", shown);
        Assert.Contains("StatName: Shots\nStatValue: 0\n", shown);
        Assert.DoesNotContain("StatValue: 7", shown);
        Assert.True(AnyCourseLocked());
        Assert.Equal(0, GameScene.Instance.GameData.Courses[0].BestScore);
        Assert.False(GameScene.Instance.GameData.Courses[0].Holes[3].SecretFound);

        // Reloading the folder proves the cleared state was also saved.
        World.ToCourseSelector(folder);
        Assert.Equal(0, GameScene.Instance.GameData.Stats.NumShots);
        Assert.Equal("0", Map.StarsText.text);
    }

    [Fact]
    public void CancellingTheResetKeepsEverything()
    {
        // Cancelling leaves the same in-memory data object untouched.
        GameHost host = OpenOptions();
        GameData data = GameScene.Instance.GameData;
        data.Stats.NumShots = 7;
        data.Courses[0].Holes[0].BestScore = 2;
        host.Run("press MapSelectorView.OnShowInfo", "press MapSelectorView.OnShowStats",
            "press MapSelectorView.ResetStats", "press PopupUI.OnCancel");
        Assert.False(GameUI.Instance.PopupVisible());
        Assert.Equal(7, data.Stats.NumShots);
        Assert.Equal(2, data.Courses[0].Holes[0].BestScore);
    }

    [Fact]
    public void TouchIndicatorsFollowTouchesOnlyWhileShown()
    {
        GameHost host = OpenOptions();
        MapSelectorView map = Map;
        GameUI ui = GameUI.Instance;
        // The first indicator in the list is the one the single fake touch drives.
        RectTransform indicator = ui.TouchIndicators[0];
        host.Run("press MapSelectorView.OnShowInfo", "press MapSelectorView.OnShowTouches");
        Assert.True(ui.ShowingTouches);
        Assert.False(map.ShowTouchesButton.gameObject.activeSelf);
        Assert.True(map.HideTouchesButton.gameObject.activeSelf);

        // A touch at (320, 180) puts the indicator at (-320, -180), the screen position negated.
        Input.SetTouches(new Touch { position = new Vector2(320f, 180f) });
        host.Run("frames 1");
        Assert.True(indicator.gameObject.activeSelf);
        Assert.Equal(-320f, indicator.anchoredPosition.x);
        Assert.Equal(-180f, indicator.anchoredPosition.y);
        // With no touches, the indicator hides on the next frame.
        Input.SetTouches();
        host.Run("frames 1");
        Assert.False(indicator.gameObject.activeSelf);

        Input.SetTouches(new Touch { position = new Vector2(320f, 180f) });
        // Hiding touches while a finger is still down turns the indicator off anyway and swaps the
        // two buttons back.
        host.Run("frames 1", "press MapSelectorView.OnHideTouches", "frames 1");
        Assert.False(indicator.gameObject.activeSelf);
        Assert.True(map.ShowTouchesButton.gameObject.activeSelf);
        Assert.False(map.HideTouchesButton.gameObject.activeSelf);
        // Clears the fake touch so that later tests start with none.
        Input.SetTouches();
    }

    [Fact]
    public void PrivacyAndSupportOpenTheirAddresses()
    {
        GameHost host = OpenOptions();
        host.Run("press MapSelectorView.OnShowInfo", "press MapSelectorView.OnPrivacyPolicy", "press MapSelectorView.OnSupport");
        // Opened addresses are recorded in press order, privacy first.
        Assert.Equal(new string[] { "http://studio.example/privacy.html", "http://studio.example/support.html" }, Application.OpenedURLs);
    }

    [Fact]
    public void LeaderboardButtonSignsInAndOutAndShowsTheExtraButtons()
    {
        // Booting from scratch and disconnecting first means the options open signed out. The
        // frames and the centre tap bring the game to the course selector before the menu opens.
        GameHost host = World.Boot();
        UM_GameServiceManager.Instance.Disconnect();
        host.Run("frames 300", "tap 640 360", "frames 200", "press MapSelectorView.OnToggleOptions", "frames 30");
        MapSelectorView map = Map;
        Assert.False(map.LeaderboardSubButton1.gameObject.activeSelf);
        Assert.Same(map.GooglePlayDisconnectIconSource, map.LeaderboardButtonImage.sprite);

        // Each press of the same button flips the sign-in state, together with the two sub-buttons
        // and the button's icon.
        host.Run("press MapSelectorView.OnLeaderboardButton");
        Assert.True(SocialConfig.IsConnected());
        Assert.True(map.LeaderboardSubButton1.gameObject.activeSelf);
        Assert.True(map.LeaderboardSubButton2.gameObject.activeSelf);
        Assert.Same(map.GooglePlayConnectedIconSource, map.LeaderboardButtonImage.sprite);

        host.Run("press MapSelectorView.OnLeaderboardButton");
        Assert.False(SocialConfig.IsConnected());
        Assert.False(map.LeaderboardSubButton1.gameObject.activeSelf);
        Assert.False(map.LeaderboardSubButton2.gameObject.activeSelf);
    }

    [Fact]
    public void EscapeClosesTheInfoPanel()
    {
        GameHost host = OpenOptions();
        MapSelectorView map = Map;
        // The Escape key works like a close press on the info panel and shows the course cards
        // again.
        host.Run("press MapSelectorView.OnShowInfo", "key Escape");
        Assert.False(map.InfoPanel.activeSelf);
        Assert.True(CardsActive());
    }
}
