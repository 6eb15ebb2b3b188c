/*
 * Tests that drive the game through a GameHost script of commands and check how winning holes
 * changes progress. They cover best scores, stars, stats, analytics events, saving and reloading,
 * course unlocks, championship and timed runs, the cheat unlock and secret holes. Play and
 * StartMode walk the selectors into a hole. Win scores the current hole and returns the text that
 * "show" prints for the next scene, so it needs a hole scene to be loaded. Sent reads back the
 * values collected in the static GameAnalytics.Events list. All helpers share GameScene.Instance
 * and its GameData.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class ProgressTests
{
    /// <summary>
    /// Read again on each access rather than cached, so it follows whichever GameScene instance is
    /// current after World.ToHoleSelector boots again.
    /// </summary>
    private static GameData Data
    {
        get { return GameScene.Instance.GameData; }
    }

    // The flag of the hole being played (not a secret hole's entrance).
    private static GolfHole Flag()
    {
        // First throws if no hole matches. Secret entrances carry a non-null SecretHole, so they
        // are passed over.
        return Object.FindObjectsOfType<GolfHole>().First(h => h.SecretHole == null);
    }

    // Sinks the ball in hole after strokes, as GolfBall does, and shows the next scene.
    private static string Win(GameHost host, int strokes, GolfHole hole = null)
    {
        // The score is set before OnHoleWon. The "Best:" assertions depend on the win seeing it,
        // e.g. Win(host, 5) leads to "Best: 5".
        GameScene.SetCurrentScore(strokes);
        GameScene.OnHoleWon(hole ?? Flag(), null);
        // 120 frames let the scene change finish before "show" captures the screen text.
        return host.Run("frames 120", "show");
    }

    // From the hole selector, into the hole of dot index.
    private static string Play(GameHost host, int index)
    {
        // Presses the dot with that index, taps the screen centre to enter, then waits for the
        // hole scene. Index 9 enters Course1Hole10.
        return host.Run("press DotMenuButton.OnButtonPressed " + index, "frames 30", "tap 640 360", "frames 120", "show");
    }

    // From the course selector, the mode of the first course.
    private static string StartMode(GameHost host, string mode)
    {
        // The mode is a MapSelectorView method name: "OnChampionship" becomes "press
        // MapSelectorView.OnChampionship".
        return host.Run("press DotMenuButton.OnButtonPressed 0", "frames 30", "tap 640 360", "frames 30",
            "press MapSelectorView." + mode, "frames 120", "show");
    }

    private static float? Sent(string id)
    {
        // Last throws if the key was never sent. After several wins it returns the newest value,
        // so each check sees the latest win.
        return GameAnalytics.Events.Last(e => e.Key == id).Value;
    }

    [Fact]
    public void APuttSunkInFreePlayBecomesTheHolesBestWithItsStarsAndStats()
    {
        GameHost host = World.ToHoleSelector();
        // All three tutorial flags are set true before the tap below enters the hole.
        GameData.ShownAimTutorial = GameData.ShownRiskyTutorial = GameData.PassedCancelTutorial = true;
        host.Run("tap 640 360", "frames 120");
        // Cleared here so that only events from the putt are checked.
        GameAnalytics.Events.Clear();
        // A short putt from a tile before the flag.
        Object.FindObjectOfType<GolfBall>().transform.position += new Vector3(2f, 0f, 0f);
        // Drags from the screen centre to 60 pixels above it. The 200 frames cover the roll, the
        // win and the return to the Course1 hole selector.
        string shown = host.Run("frames 30", "drag 640 360 640 300 10", "frames 200", "show");

        Assert.Contains("scene: Course1\n", shown);
        Assert.Contains("NameText: The Meadow\nScoreText: Best: 1\n", shown);
        Assert.Contains("StarsText: 3", shown);
        HoleUI3D card = Object.FindObjectsOfType<HoleUI3D>().First(c => c.Selector.Hole == Data.Courses[0].Holes[0]);
        Assert.All(card.Stars, s => Assert.Same(card.CompleteStarSource, s.sprite));
        GameData.StatsData stats = Data.Stats;
        // One stroke on a par 3 hole: TotalScoreDiff is 1 − 3 = −2.
        Assert.Equal(new[] { 1, 1, 1, -2 }, new[] { stats.HolesWon, stats.NumShots, stats.NumPutts, stats.TotalScoreDiff });
        Assert.True(stats.TimePlayed > 0f);
        Assert.Equal(1f, Sent("hole_win:score"));
        // Sent as +2 while the stats hold −2, so the two values have opposite signs.
        Assert.Equal(2f, Sent("hole_win:par_diff"));
        Assert.Equal(3f, Sent("hole_win:starsGained"));
        Assert.Equal(1f, Sent("hole_win:putt_count"));
        // Only the key is checked here, not its value.
        Assert.Contains(GameAnalytics.Events, e => e.Key == "hole_win:hole_idx:101");
        // The stars still show after going back to the course selector.
        Assert.Contains("StarsText: 3", host.Run("press MapSelectorView.OnBack", "frames 120", "show"));
    }

    [Fact]
    public void ABestScoreChangesOnlyWhenBetter()
    {
        GameHost host = World.ToHoleSelector();
        HoleData hole = Data.Courses[0].Holes[0];
        Play(host, 0);
        Win(host, 5);
        // A first win of 5 on this par 3 hole sends 1 for first, beatScore and starsGained, since
        // 5 earns one star.
        Assert.Equal(new float?[] { 1, 1, 1 }, new[] { Sent("hole_win:first"), Sent("hole_win:beatScore"), Sent("hole_win:starsGained") });
        Play(host, 0);
        // A worse score of 6 keeps the best at 5, but ScoreThisRound still records 6.
        string shown = Win(host, 6);
        Assert.Contains("ScoreText: Best: 5", shown);
        Assert.Equal(6, hole.ScoreThisRound);
        Assert.Equal(new float?[] { 0, 0, 0 }, new[] { Sent("hole_win:first"), Sent("hole_win:beatScore"), Sent("hole_win:starsGained") });
        Play(host, 0);
        // A score of 3 beats 5 and raises the stars from 1 to 2, so starsGained is 1.
        Assert.Contains("ScoreText: Best: 3", Win(host, 3));
        Assert.Equal(1f, Sent("hole_win:starsGained"));
        Assert.Equal(2, hole.GetNumStars());
        // HolesWon counts every win, including the one that was no best.
        Assert.Equal(3, Data.Stats.HolesWon);
        // Each win adds score minus par: 5−3, 6−3 and 3−3.
        Assert.Equal(2 + 3 + 0, Data.Stats.TotalScoreDiff);
    }

    [Fact]
    public void StarsFollowTheParOfAHoleOrCourseAndTheTargetTimes()
    {
        World.Boot();
        HoleData hole = Data.Courses[0].Holes[0];
        CourseData course = Data.Courses[0];
        // With par 3: 0 (unplayed) gives 0 stars, 1–2 give 3, 3 gives 2, 4–5 give 1, and 6 gives
        // 0.
        int[] holeStars = new[] { 0, 1, 2, 3, 4, 5, 6 }.Select(s => { hole.BestScore = s; return hole.GetNumStars(); }).ToArray();
        Assert.Equal(new[] { 0, 3, 3, 2, 1, 1, 0 }, holeStars);
        hole.BestScore = 1;
        // Even a best of 1 gives no stars once GivesStars is false.
        hole.GivesStars = false;
        Assert.Equal(0, hole.GetNumStars());
        // Championship: the total par of the holes that are not secret (27, the secret tenth left out).
        int[] courseStars = new[] { 26, 27, 29, 30 }.Select(s => { course.BestScore = s; return course.GetNumChampionshipStars(); }).ToArray();
        // Against par 27: 26 gives 3 stars, 27 gives 2, 29 gives 1 and 30 gives 0.
        Assert.Equal(new[] { 3, 2, 1, 0 }, courseStars);
        // 0 means no time and gives 0. Up to 60 gives 3, up to 90 gives 2, up to 120 gives 1, and
        // 121 gives 0.
        int[] timedStars = new[] { 0, 60, 61, 90, 120, 121 }.Select(t => { course.BestTime = t; return course.GetNumTimedModeStars(); }).ToArray();
        Assert.Equal(new[] { 0, 3, 2, 2, 1, 0 }, timedStars);
    }

    [Fact]
    public void ProgressAndStatsComeBackOnTheNextStart()
    {
        // The same folder is passed to both boots, so the second boot reads what the first saved.
        string folder = World.NewDataFolder();
        GameHost host = World.ToHoleSelector(folder);
        Play(host, 1);
        Win(host, 2);
        Data.Courses[1].BestScore = 11;
        Data.Courses[1].BestTime = 95;
        Data.Courses[1].Holes[2].SecretFound = true;
        // The course fields set directly above reach disk only through this Save call.
        PlayerData.Save();
        GameData.StatsData before = Data.Stats;

        host = World.ToHoleSelector(folder);
        Assert.Contains("NameText: Water Crossing\nScoreText: Best: 2\n", host.Run("show"));
        Assert.Equal(new[] { 11, 95 }, new[] { Data.Courses[1].BestScore, Data.Courses[1].BestTime });
        Assert.True(Data.Courses[1].Holes[2].SecretFound);
        // One win of 2 on the par 3 Water Crossing: HolesWon 1, TotalScoreDiff −1.
        Assert.Equal(new[] { 1, -1 }, new[] { Data.Stats.HolesWon, Data.Stats.TotalScoreDiff });
        Assert.Equal(before.TimePlayed, Data.Stats.TimePlayed);
    }

    [Fact]
    public void TheSecondCourseUnlocksOnceEnoughStarsAreWon()
    {
        GameHost host = World.ToHoleSelector();
        Play(host, 0);
        Win(host, 2);
        Play(host, 1);
        string shown = Win(host, 3);
        // 3 stars (score 2) plus 2 stars (score 3 on a par 3) make 5.
        Assert.Contains("StarsText: 5", shown);
        // Back to the course selector, then select and tap the second course. Five frames later
        // the lock message shows.
        shown = host.Run("press MapSelectorView.OnBack", "frames 120", "press DotMenuButton.OnButtonPressed 1", "frames 30", "tap 640 360", "frames 5", "show");
        Assert.Contains("CourseLockedText", shown);
        // Returns to the first course's free play so another hole can add stars.
        host.Run("frames 120", "press DotMenuButton.OnButtonPressed 0", "frames 30", "tap 640 360", "frames 30", "press MapSelectorView.OnFreePlay", "frames 120");
        Play(host, 2);
        Win(host, 3);
        shown = host.Run("press MapSelectorView.OnBack", "frames 120", "press DotMenuButton.OnButtonPressed 1", "frames 30", "tap 640 360", "frames 5", "show");
        // A third hole at score 3 adds 2 more stars, making 7. That unlocks the second course,
        // while 5 did not.
        Assert.Contains("StarsText: 7", shown);
        Assert.DoesNotContain("CourseLockedText", shown);
        Assert.Contains("scene: Course2\n", host.Run("frames 30", "press MapSelectorView.OnFreePlay", "frames 120", "show"));
    }

    [Fact]
    public void ChampionshipPlaysTheCourseToItsEndAndKeepsItsBestScore()
    {
        GameHost host = World.ToCourseSelector();
        Assert.Contains("scene: Course1Hole1", StartMode(host, "OnChampionship"));
        // Each win in championship loads the next hole of the course.
        Assert.Contains("scene: Course1Hole2", Win(host, 3));
        // The secret hole's entrance is closed outside free play.
        Assert.Single(Object.FindObjectsOfType<GolfHole>());
        // Seven wins of 3 play holes 2 to 8, and each one loads the hole after it.
        for (int hole = 3; hole <= 9; ++hole)
        {
            Assert.Contains("scene: Course1Hole" + hole + "\n", Win(host, 3));
        }
        // A 4 on the ninth hole ends the run back at the course selector.
        Assert.Contains("scene: CourseSelector", Win(host, 4));
        CourseData course = Data.Courses[0];
        // 3 + 7×3 + 4 = 28, one over the par of 27, so one star.
        Assert.Equal(28, course.BestScore);
        Assert.Equal(1, course.GetNumChampionshipStars());
        Assert.Equal(new float?[] { 28, 0, 1, 1, 1 }, new[] { Sent("champ_win:score"), Sent("champ_win:win"), Sent("champ_win:first"), Sent("champ_win:beatScore"), Sent("champ_win:starsGained") });
        // A championship run leaves the timed best time untouched.
        Assert.Equal(0, course.BestTime);

        StartMode(host, "OnChampionship");
        // A second run totals 9×4 = 36. That is worse than 28, so the best stays and first and
        // beatScore are sent as 0.
        for (int hole = 1; hole <= 9; ++hole)
        {
            Win(host, 4);
        }
        Assert.Equal(28, course.BestScore);
        Assert.Equal(new float?[] { 0, 0 }, new[] { Sent("champ_win:first"), Sent("champ_win:beatScore") });
    }

    [Fact]
    public void TimedModeKeepsTheBestTimeWithItsStars()
    {
        GameHost host = World.ToCourseSelector();
        // Achievements are reset first so that the progress checked at the end comes only from
        // this run.
        UM_GameServiceManager.Instance.ResetAchievements();
        bool completed = false;
        // A handler on the static event records when the course completes.
        GameScene.OnCompletedCourse += () => completed = true;

        StartMode(host, "OnTimedMode");
        for (int hole = 1; hole <= 8; ++hole)
        {
            Win(host, 3);
        }
        // Eight holes won, so the course is not yet complete.
        Assert.False(completed);
        host.Run("frames 300");
        Assert.Contains("scene: CourseSelector", Win(host, 3));
        CourseData course = Data.Courses[0];
        // The nine holes' time, with 10 s spent on the last one.
        float time = Sent("timed_win:time").Value;
        Assert.InRange(time, 20f, 30f);
        // BestTime stores the sent time rounded up to whole seconds, e.g. 24.3 becomes 25.
        Assert.Equal(Mathf.CeilToInt(time), course.BestTime);
        // Well under 60 seconds, which earns 3 timed stars.
        Assert.Equal(3, course.GetNumTimedModeStars());
        Assert.Equal(0, course.BestScore);
        Assert.True(completed);
        Assert.Equal(100f, UM_GameServiceManager.Instance.GetAchievementProgress("BeatBronzeTime"));
        // Nine wins of 3 give a score of 27.
        Assert.Equal(new float?[] { 27, 1, 3 }, new[] { Sent("timed_win:score"), Sent("timed_win:beatTime"), Sent("timed_win:starsGained") });
    }

    [Fact]
    public void TheCheatHoleUnlocksEveryCourseUntilTheCheatButtonRemovesIt()
    {
        GameHost host = World.ToCourseSelector();
        // Opens the options and presses the cheat button, which loads the CheatUnlock scene.
        string shown = host.Run("press MapSelectorView.OnToggleOptions", "frames 30", "press MapSelectorView.CheatUnlockCourses", "frames 120", "show");
        Assert.Contains("scene: CheatUnlock", shown);
        // Sinking the cheat hole, with any score, returns to the course selector and sets the
        // cheat flag.
        Assert.Contains("scene: CourseSelector", Win(host, 7));
        Assert.True(Data.HasUnlockedAllByCheat);
        Assert.True(GameUI.Instance.CheatInUse.activeSelf);
        // The locked group is hidden on every course card.
        Assert.All(Object.FindObjectsOfType<CourseUI3D>(), c => Assert.False(c.LockedGroup.activeSelf));
        shown = host.Run("press MapSelectorView.OnToggleOptions", "frames 30", "press MapSelectorView.OnShowInfo", "frames 30", "show");
        // The info text now offers to lock the courses again.
        Assert.Contains("CheatUnlockText: Lock courses again", shown);

        // The same button pressed a second time undoes the cheat.
        shown = host.Run("press MapSelectorView.CheatUnlockCourses", "frames 120", "show");
        Assert.False(Data.HasUnlockedAllByCheat);
        Assert.False(GameUI.Instance.CheatInUse.activeSelf);
        // At least one course shows as locked again.
        Assert.Contains(Object.FindObjectsOfType<CourseUI3D>(), c => c.LockedGroup.activeSelf);
    }

    [Fact]
    public void SinkingIntoASecretHoleFindsItForTheHoleSelectorAndTheSave()
    {
        string folder = World.NewDataFolder();
        GameHost host = World.ToHoleSelector(folder);
        // A secret hole stays off the hole selector until it is found.
        Assert.DoesNotContain("Hole 10", host.Run("show"));
        Play(host, 1);
        // Single also proves there is exactly one entrance in this free-play hole.
        GolfHole entrance = Object.FindObjectsOfType<GolfHole>().Single(h => h.SecretHole != null);
        // The entrance leads to the first course's tenth hole, index 9.
        Assert.Same(Data.Courses[0].Holes[9], entrance.SecretHole);
        // Sinking into the entrance scores the played hole, Water Crossing best 2, and reveals the
        // Hole 10 card with its par.
        string shown = Win(host, 2, entrance);
        Assert.Contains("NameText: Hole 10\nParText: Par 3\n", shown);
        Assert.Contains("NameText: Water Crossing\nScoreText: Best: 2\n", shown);

        // Booted again from the same folder: the find was saved, and dot 9 now enters the secret
        // hole.
        host = World.ToHoleSelector(folder);
        Assert.True(Data.Courses[0].Holes[9].SecretFound);
        Assert.Contains("scene: Course1Hole10", Play(host, 9));
    }
}
