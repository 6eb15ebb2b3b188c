/*
 * Drives the menu scenes through a GameHost. Each test boots the game and edits GameData in a
 * setup callback before the course selector loads. It then runs host commands (frames, taps at the
 * screen centre, presses of named handlers, show) and checks either the text dump that show
 * returns or the live components in the scene. ToCourseSelector is the entry point for most tests,
 * and ToHoleSelector and OpenCourse chain further commands onto it, so setup always runs before
 * any frame past boot. Expected strings end in a newline because show prints each text as a "Name:
 * value" line.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void CourseSelectorShowsEachVisibleCourseWithItsLockTheStarsAndTheBuild()
    {
        // 2 free-play stars for a par, 1 for a championship one over par, 1 for a bronze time;
        // the hidden course's hole gives none.
        GameHost host = ToCourseSelector(data =>
        {
            // Course 1's holes are par 3, as its hole cards show, so a 3 here is a par.
            Played(data.Courses[0], 3);
            data.Courses[0].BestScore = 28;
            data.Courses[0].BestTime = 100;
            data.Courses[2].Holes[0].BestScore = 1;
        });
        string shown = host.Run("show");
        Assert.Contains("StarsText: 4\n", shown);
        Assert.Contains("BuildNumberText: 1.0\n", shown);
        Assert.Contains("NameText: Green Valley\nLocationText: Highlands\n", shown);
        Assert.Contains("NameText: Sand Dunes\nLocationText: Desert\n", shown);
        // Sand Dunes needs 6 stars, and only 4 are collected, so its card keeps the locked group
        // while Green Valley's is off.
        Assert.Contains("StarsNeededText: 6\n", shown);
        // Two cards and two dots are shown: the third course gets neither.
        Assert.Equal(2, Shown<CourseUI3D>());
        Assert.Equal(2, Shown<DotMenuButton>());
        Assert.False(Card("Course1").LockedGroup.activeSelf);
        Assert.True(Card("Course2").LockedGroup.activeSelf);
        Assert.True(Map.MPButton.gameObject.activeSelf);
    }

    [Fact]
    public void PressingADotFocusesItsCard()
    {
        GameHost host = World.ToCourseSelector();
        // Dot index 1 is the second course, and 30 frames pass before the positions are read.
        host.Run("press DotMenuButton.OnButtonPressed 1", "frames 30");
        Assert.Equal("Course2", MenuCamera.Instance.CurrentSelector.Course.name);
        // The focused card sits at x 0 while the other card is offset from it.
        Assert.Equal(0f, Card("Course2").RectTransform.anchoredPosition.x);
        Assert.NotEqual(0f, Card("Course1").RectTransform.anchoredPosition.x);
        DotMenuButton[] dots = UnityEngine.Object.FindObjectsOfType<DotMenuButton>();
        // The dots' alphas, in the order they are found, are 0.5 and 1: one dimmed and the
        // selected one full.
        Assert.Equal(new float[] { 0.5f, 1f }, dots.Select(d => d.Image.color.a));
    }

    [Fact]
    public void MultiplayerWaitsForTheFirstCoursesStars()
    {
        // No hole is played, so zero stars fall short of the single star now required for course
        // 1, and the multiplayer button stays hidden.
        ToCourseSelector(data => data.Courses[0].StarsRequired = 1);
        Assert.False(Map.MPButton.gameObject.activeSelf);
    }

    [Fact]
    public void ALockedCoursePromptsForTheMissingStarsThenFades()
    {
        // Two pars give 2 stars each, which is 4 of the 6 that Sand Dunes needs, so the prompt
        // asks for 6 - 4 = 2 more.
        GameHost host = ToCourseSelector(data => Played(data.Courses[0], 3, 3));
        // Tapping the centre on the focused locked card opens the prompt instead of the course
        // panel.
        string shown = host.Run("press DotMenuButton.OnButtonPressed 1", "frames 30", "tap 640 360", "show");
        Assert.Contains("CourseLockedText: You need 2 more stars to unlock this course.\n", shown);
        Assert.False(Map.CourseCanvasGroup.gameObject.activeSelf);
        // After 36 frames the prompt is partly faded, and after 20 more frames it is gone from
        // show.
        host.Run("frames 36");
        Assert.InRange(Map.CourseLockedPrompt.alpha, 0.01f, 0.99f);
        Assert.DoesNotContain("CourseLockedText", host.Run("frames 20", "show"));
    }

    [Fact]
    public void AnUnlockedCourseShowsItsPanelAndCancelGivesTheCameraBack()
    {
        GameHost host = ToCourseSelector(data =>
        {
            // Against par 3, a 2 earns 3 stars, a 3 earns 2 and each 5 earns 1, so 3 + 2 + 7 = 12
            // of the 30 shown below.
            Played(data.Courses[0], 2, 3, 5, 5, 5, 5, 5, 5, 5);
            // 27 is exactly the championship par of nine par-3 holes and is worth 2 of 3 stars;
            // one over, 28, earned 1 in the first test.
            data.Courses[0].BestScore = 27;
            // 75 seconds shows as 1:15. It misses gold at 60 but beats silver at 90, so it earns 2
            // timed stars.
            data.Courses[0].BestTime = 75;
        });
        string shown = OpenCourse(host, 0);
        Assert.Contains("ChampionshipParText: 27\n", shown);
        Assert.Contains("CourseInfoNumHolesText: 9\n", shown);
        // The course's secret tenth hole counts among the possible stars.
        Assert.Contains("FreePlayStarsText: 12/30\n", shown);
        Assert.Contains("ChampionshipScoreText: Best score: 27\n", shown);
        Assert.Contains("ChampionshipStarsText: 2/3\n", shown);
        Assert.Contains("BestTimeText: Best time: 1:15\n", shown);
        Assert.Contains("TargetTimeGoldText: 1:00\n", shown);
        Assert.Contains("TargetTimeSilverText: 1:30\n", shown);
        Assert.Contains("TargetTimeBronzeText: 2:00\n", shown);
        Assert.Contains("TimedModeStarsText: 2/3\n", shown);
        Assert.True(Map.ChampionshipButton.gameObject.activeSelf);
        Assert.True(Map.TimedModeButton.gameObject.activeSelf);

        // Cancel hides the course panel, and a tap on the still-focused card reopens it.
        host.Run("press MapSelectorView.OnCancelMapUI", "frames 30");
        Assert.False(Map.CourseCanvasGroup.gameObject.activeSelf);
        host.Run("tap 640 360", "frames 30");
        Assert.True(Map.CourseCanvasGroup.gameObject.activeSelf);
        host.Run("press MapSelectorView.OnCancelMapUI", "frames 30");
        // The next course's modes are locked: none of their texts stay from this one.
        Assert.DoesNotMatch("Best|/3|TargetTime", OpenCourse(host, 1));
    }

    [Fact]
    public void ACourseUnlocksWhenTheStarsReachItsRequirement()
    {
        // Three pars give 2 + 2 + 2 = 6 stars, exactly Sand Dunes' requirement, so the course
        // unlocks at equality.
        GameHost host = ToCourseSelector(data => Played(data.Courses[0], 3, 3, 3));
        Assert.False(Card("Course2").LockedGroup.activeSelf);
        // Sand Dunes offers 9 holes times 3 = 27 stars, none of them earned.
        Assert.Contains("FreePlayStarsText: 0/27\n", OpenCourse(host, 1));
    }

    [Fact]
    public void TheCheatUnlocksEveryCourseAndMode()
    {
        // The cheat flag alone, with no hole played, opens the second course.
        GameHost host = ToCourseSelector(data => data.HasUnlockedAllByCheat = true);
        Assert.False(Card("Course2").LockedGroup.activeSelf);
        // With no recorded time, the best time reads --:--.
        Assert.Contains("BestTimeText: Best time: --:--\n", OpenCourse(host, 1));
        Assert.True(Map.ChampionshipButton.gameObject.activeSelf);
        Assert.True(Map.TimedModeButton.gameObject.activeSelf);
    }

    [Fact]
    public void ChampionshipAndTimedModeStayLockedUntilEveryHoleHasABestScore()
    {
        // Only two of the nine holes have a best score, so both modes show their locked texts and
        // the target times stay hidden.
        GameHost host = ToCourseSelector(data => Played(data.Courses[0], 3, 3));
        OpenCourse(host, 0);
        Assert.True(Map.ChampionshipLockedText.gameObject.activeSelf);
        Assert.False(Map.ChampionshipButton.gameObject.activeSelf);
        Assert.True(Map.TimedModeLockedText.gameObject.activeSelf);
        Assert.False(Map.TimedModeButton.gameObject.activeSelf);
        Assert.False(Map.TargetTimeGroup.activeSelf);
    }

    [Fact]
    public void TheChampionshipLabelShowsAgainAfterACourseWithoutChampionship()
    {
        GameHost host = ToCourseSelector(data =>
        {
            data.HasUnlockedAllByCheat = true;
            data.Courses[0].CanPlayChampionship = false;
        });
        OpenCourse(host, 0);
        // The same MapSelectorView shows both courses, so the label that course 1 hid must be
        // switched back on for course 2.
        Assert.False(Map.ChampionshipModeText.gameObject.activeSelf);
        host.Run("press MapSelectorView.OnCancelMapUI", "frames 30");
        OpenCourse(host, 1);
        Assert.True(Map.ChampionshipModeText.gameObject.activeSelf);
    }

    [Fact]
    public void ASecretHoleIsLeftOutOfTheCoursePanel()
    {
        GameHost host = ToCourseSelector(data =>
        {
            Played(data.Courses[0], 3, 3);
            // Holes without a best score become secret, leaving the two played holes. That gives
            // par 3 + 3 = 6 over two holes, each with a best score, so championship opens.
            Array.ForEach(data.Courses[0].Holes, h => h.IsSecret = h.BestScore == 0);
        });
        string shown = OpenCourse(host, 0);
        Assert.Contains("ChampionshipParText: 6\n", shown);
        Assert.Contains("CourseInfoNumHolesText: 2\n", shown);
        Assert.True(Map.ChampionshipButton.gameObject.activeSelf);
    }

    [Fact]
    public void FreePlayListsTheCoursesHolesAndBackReturns()
    {
        // Best scores of 2 and 3 go on the first two par-3 holes. The third hole is unplayed and
        // shows no score line.
        GameHost host = ToHoleSelector(data => Played(data.Courses[0], 2, 3));
        string shown = host.Run("show");
        Assert.Contains("scene: Course1\n", shown);
        Assert.Contains("NameText: The Meadow\nScoreText: Best: 2\nParText: Par 3\n", shown);
        Assert.Contains("NameText: Water Crossing\nScoreText: Best: 3\nParText: Par 3\n", shown);
        Assert.Contains("NameText: The Island\nParText: Par 3\n", shown);
        // Stars per hole card: 3 for under par, 2 for par, 0 for unplayed.
        Assert.Equal(new int[] { 3, 2, 0 }, Enumerable.Range(0, 3).Select(StarsOn));

        // Back returns to the CourseSelector scene within the 120 frames.
        Assert.Contains("scene: CourseSelector\n", host.Run("press MapSelectorView.OnBack", "frames 120", "show"));
    }

    [Fact]
    public void AHoleThatGivesNoStarsShowsNoneForItsBestScore()
    {
        ToHoleSelector(data =>
        {
            Played(data.Courses[0], 2);
            // With GivesStars off, the under-par 2 that earns 3 stars elsewhere earns none.
            data.Courses[0].Holes[0].GivesStars = false;
        });
        Assert.Equal(0, StarsOn(0));
    }

    [Fact]
    public void TappingTheFocusedHoleLoadsIt()
    {
        GameHost host = ToHoleSelector(data => { });
        // Dot 1 focuses the second hole, and the tap loads it as Course1Hole2.
        host.Run("press DotMenuButton.OnButtonPressed 1", "frames 30", "tap 640 360");
        // The screen shows on every frame, the hole's first ones too.
        for (int i = 0; i < 120; ++i)
        {
            host.Run("frames 1", "show");
        }
        Assert.Equal("Course1Hole2", Engine.ActiveSceneName);
    }

    [Fact]
    public void HiddenAndSecretHolesShowAsTheyAreFound()
    {
        // Kept so the selected hole can be checked as this exact instance.
        HoleData found = null;
        GameHost host = ToHoleSelector(data =>
        {
            HoleData[] holes = data.Courses[0].Holes;
            // Hole 1 is marked missing and shows as ???. Hole 2 is an unfound secret and is left
            // out. Hole 3 has no name and shows as Hole 3. Of the two added holes, the found
            // secret shows and the hidden one does not, so three cards are shown.
            holes[0].Exists = false;
            holes[1].IsSecret = true;
            holes[2].Name = null;
            found = Hole("LOC_HOLE_NAME_1", true);
            data.Courses[0].Holes = holes.Take(3).Concat(new HoleData[] { found, Hole("LOC_HOLE_NAME_2", false) }).ToArray();
        });
        string shown = host.Run("show");
        Assert.Contains("NameText: ???\n", shown);
        Assert.Contains("NameText: Hole 3\nParText: Par 3\n", shown);
        Assert.Contains("NameText: The Meadow\nParText: Par 3\n", shown);
        Assert.DoesNotContain("Water Crossing", shown);
        Assert.Equal(3, Shown<HoleUI3D>());
        Assert.Equal(3, Shown<DotMenuButton>());
        HoleUI3D unknown = UnityEngine.Object.FindObjectsOfType<HoleUI3D>().Single(h => h.NameText.text == "???");
        // The unknown hole's card also hides its par.
        Assert.False(unknown.ParText.gameObject.activeSelf);
        // Dot 2 is the third shown card, the found secret, because holes left out take no dot.
        host.Run("press DotMenuButton.OnButtonPressed 2", "frames 2");
        Assert.Same(found, MenuCamera.Instance.CurrentSelector.Hole);
    }

    [Fact]
    public void ChampionshipStartsTheFirstHoleWithACleanCard()
    {
        // Nine pars give every hole a best score, which opens championship and timed mode.
        GameHost host = ToCourseSelector(data => Played(data.Courses[0], Enumerable.Repeat(3, 9).ToArray()));
        OpenCourse(host, 0);
        // A leftover total on the second player shows that entering championship resets it to 0.
        GameScene.Players[1].TotalScore = 7;
        host.Run("press MapSelectorView.OnChampionship", "frames 120");
        Assert.Equal("Course1Hole1", Engine.ActiveSceneName);
        Assert.True(GameScene.Instance.InChampionshipMode);
        Assert.False(GameScene.Instance.InTimedMode);
        Assert.Equal(0, GameScene.Players[1].TotalScore);
    }

    [Fact]
    public void TimedModeStartsTheFirstHoleWithACleanCard()
    {
        GameHost host = ToCourseSelector(data => Played(data.Courses[0], Enumerable.Repeat(3, 9).ToArray()));
        OpenCourse(host, 0);
        // A leftover course time shows that entering timed mode resets it to 0.
        GameScene.Players[1].TotalCourseTime = 7f;
        host.Run("press MapSelectorView.OnTimedMode", "frames 120");
        Assert.Equal("Course1Hole1", Engine.ActiveSceneName);
        Assert.True(GameScene.Instance.InTimedMode);
        Assert.False(GameScene.Instance.InChampionshipMode);
        Assert.Equal(0f, GameScene.Players[1].TotalCourseTime);
    }

    [Fact]
    public void PortraitScreensTakeThePortraitLayout()
    {
        GameHost host = World.ToCourseSelector();
        // A 720 by 1280 screen is taller than wide, so the portrait layout applies within two
        // frames.
        host.Run("screen 720 1280", "frames 2");
        Assert.Same(Map.CourseInfoPortraitPanel, Map.CourseInfoContent.parent);
        Assert.Equal(Map.BGFadePortraitWidth, Map.CourseInfoBackgroundPanel.rectTransform.sizeDelta.x);
        Assert.Equal(0.7f, Card("Course1").transform.localScale.x);
        Assert.Equal(100f, Card("Course2").LockedGroup.transform.localPosition.y);
        // Initialising the card again must keep the portrait offset of 100 rather than resetting
        // it.
        Card("Course2").InitCourse(Card("Course2").Selector);
        host.Run("frames 2");
        Assert.Equal(100f, Card("Course2").LockedGroup.transform.localPosition.y);

        host.Run("screen 1280 720", "frames 2");
        Assert.Same(Map.CourseInfoLandscapePanel, Map.CourseInfoContent.parent);
        Assert.Equal(1f, Card("Course1").transform.localScale.x);
        // Back in landscape, the card's scale returns to 1 and the locked group returns to y 0.
        Assert.Equal(0f, Card("Course2").LockedGroup.transform.localPosition.y);

        // The screen goes portrait again and free play opens on course 1, so every hole card takes
        // the portrait scale of 0.45.
        host.Run("screen 720 1280", "press DotMenuButton.OnButtonPressed 0", "frames 30", "tap 640 360", "frames 30",
            "press MapSelectorView.OnFreePlay", "frames 120");
        Assert.All(UnityEngine.Object.FindObjectsOfType<HoleUI3D>(), h => Assert.Equal(0.45f, h.transform.localScale.x));
    }

    private static MapSelectorView Map
    {
        // The single map selector UI, reached through GameUI, whose panels and buttons the tests
        // read.
        get { return GameUI.Instance.MapSelectorUI; }
    }

    // Boots, lets setup change the game's data, then goes on to the course selector.
    private static GameHost ToCourseSelector(Action<GameData> setup)
    {
        GameHost host = World.Boot();
        setup(GameScene.Instance.GameData);
        // Setup has already changed the data, so the selector reached by the tap and these frames
        // is built from the edited values.
        host.Run("frames 300", "tap 640 360", "frames 200");
        return host;
    }

    private static GameHost ToHoleSelector(Action<GameData> setup)
    {
        GameHost host = ToCourseSelector(setup);
        // Free play always opens the first course here.
        OpenCourse(host, 0);
        host.Run("press MapSelectorView.OnFreePlay", "frames 120");
        return host;
    }

    private static string OpenCourse(GameHost host, int dot)
    {
        // Focuses the card by its dot, taps the centre to open the course panel, then returns the
        // show dump.
        return host.Run("press DotMenuButton.OnButtonPressed " + dot, "frames 30", "tap 640 360", "frames 30", "show");
    }

    private static void Played(CourseData course, params int[] bestScores)
    {
        // Scores fill holes 0, 1 and onward in order, and holes past the given scores keep their
        // own.
        for (int i = 0; i < bestScores.Length; ++i)
        {
            course.Holes[i].BestScore = bestScores[i];
        }
    }

    // A hole shown only once found: a found secret, or (not found) a plain hidden hole.
    private static HoleData Hole(string name, bool found)
    {
        HoleData hole = ScriptableObject.CreateInstance<HoleData>();
        hole.Name = name;
        hole.IsSecret = found;
        hole.SecretFound = found;
        // With IsVisibleWhenHidden false, a hole that is not found is kept off the selector.
        hole.IsVisibleWhenHidden = false;
        return hole;
    }

    private static CourseUI3D Card(string course)
    {
        // Single throws if a course has no card or more than one.
        return UnityEngine.Object.FindObjectsOfType<CourseUI3D>().Single(c => c.Selector.Course.name == course);
    }

    private static int Shown<T>() where T : Component
    {
        // FindObjectsOfType returns only active objects, so this counts what is on screen.
        return UnityEngine.Object.FindObjectsOfType<T>().Length;
    }

    // Complete stars on the card of the course's index-th hole.
    private static int StarsOn(int index)
    {
        HoleUI3D card = UnityEngine.Object.FindObjectsOfType<HoleUI3D>().Single(h => h.Selector.Hole == GameScene.CurrentCourse.Holes[index]);
        // Counts the star images whose sprite is the complete-star sprite.
        return card.Stars.Count(s => s.sprite == card.CompleteStarSource);
    }
}
