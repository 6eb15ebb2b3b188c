/*
 * Turns golf play into GameAnalytics design events. The shot callbacks DoShot, OOB, LandOnSurface
 * and ClippedTree raise static per-hole counters, and FinishHole sends those counters along with
 * the hole's course, score and star totals. Reset is the only method that zeroes the counters, so
 * it must be called wherever a new tally should start. The championship, timed-mode and
 * multiplayer methods report results read from GameScene; FinishHole, FinishChampionship and
 * FinishTimedMode each end by sending the star total through CountStars.
 */
using GameAnalyticsSDK;
using UnityEngine;

/// <summary>
/// A class for wrapping all analytics reporting logic so that    
/// it's easily customizable.
/// </summary>
public static class GA {
    /// <summary>
    /// Per-hole tallies, raised by the Stats methods and read only by FinishHole; they keep growing
    /// until Reset.
    /// </summary>
    static int NumTimesInWater;
    static int NumTimesOnOOB;
    static int NumTimesOnBase;
    static int NumRiskyShots;
    static int NumMaxShots;
    static int NumPutts;
    static int NumTreeClips;
    static int NumSand;
    static int NumRough;
    static int NumFailedRisky;
    /// <summary>
    /// Records whether the latest DoShot was risky; OOB and LandOnSurface use it to count a bad
    /// outcome as a failed risky shot.
    /// </summary>
    static bool _lastShotRisky;

    public static void Reset() {
        // _lastShotRisky is not cleared here; it keeps its value until the next DoShot.
        NumTimesInWater = NumTimesOnOOB = NumTimesOnBase = NumRiskyShots = NumMaxShots = NumPutts = NumTreeClips = NumSand = NumRough = NumFailedRisky = 0;
    }

    public static void StartMultiplayer(CourseData course) {
        // A null course sends "mp_start:course:" followed by an empty name.
        GameAnalytics.NewDesignEvent("mp_start:course:" + (course != null ? course.name : string.Empty));
        if (GameScene.InPassAndPlay) {
            // Only 2, 3 or 4 players send a count event. Online games send one event with no
            // count, and a game that is neither sends only the course event.
            if (GameScene.NumPlayers == 2) {
                GameAnalytics.NewDesignEvent("mp_start:offline:2_players");
            } else if (GameScene.NumPlayers == 3) {
                GameAnalytics.NewDesignEvent("mp_start:offline:3_players");
            }
            if (GameScene.NumPlayers == 4) {
                GameAnalytics.NewDesignEvent("mp_start:offline:4_players");
            }
        } else if (GameScene.InOnlineGame) {
            GameAnalytics.NewDesignEvent("mp_start:online");
        }
    }
    public static void FinishMultiplayer() {
        // Mirrors StartMultiplayer, but reads the course from GameScene.CurrentCourse.
        GameAnalytics.NewDesignEvent("mp_finish:course:" + (GameScene.CurrentCourse != null ? GameScene.CurrentCourse.name : string.Empty));
        if (GameScene.InPassAndPlay) {
            if (GameScene.NumPlayers == 2) {
                GameAnalytics.NewDesignEvent("mp_finish:offline:2_players");
            } else if (GameScene.NumPlayers == 3) {
                GameAnalytics.NewDesignEvent("mp_finish:offline:3_players");
            }
            if (GameScene.NumPlayers == 4) {
                GameAnalytics.NewDesignEvent("mp_finish:offline:4_players");
            }
        } else if (GameScene.InOnlineGame) {
            GameAnalytics.NewDesignEvent("mp_finish:online");
        }
    }
    // ===============================================
    #region Round Analytics
    public static void FinishHole(bool beatScore, bool firstTime, int starsGained) {
        GameAnalytics.NewDesignEvent("hole_win:course:" + (GameScene.CurrentCourse != null ? GameScene.CurrentCourse.name : string.Empty));
        GameAnalytics.NewDesignEvent("hole_win:hole:" + GameScene.CurrentHole.name);
        // Example: CourseIndex 0 and HoleIndex 4 give (1+0)*100+4+1 = 105; CourseIndex 2 and
        // HoleIndex 8 give 309. Ids stay distinct as long as a course has at most 99 holes.
        GameAnalytics.NewDesignEvent("hole_win:hole_idx:" + ((1 + GameScene.CourseIndex) * 100 + GameScene.HoleIndex + 1));
        GameAnalytics.NewDesignEvent("hole_win:score", GameScene.CurrentHole.ScoreThisRound);
        // The value is positive under par: par 4 with a score of 3 gives 1. The win event is 1 for
        // a score at or below par.
        GameAnalytics.NewDesignEvent("hole_win:par_diff", (GameScene.CurrentHole.Par - GameScene.CurrentHole.ScoreThisRound));
        GameAnalytics.NewDesignEvent("hole_win:win", (GameScene.CurrentHole.Par >= GameScene.CurrentHole.ScoreThisRound) ? 1 : 0);
        GameAnalytics.NewDesignEvent("hole_win:beatScore", beatScore ? 1 : 0);
        GameAnalytics.NewDesignEvent("hole_win:starsGained", starsGained);

        int totalStars = GameScene.Instance.GameData.GetNumStars();

        // The total appears in the event id here, and again as a value through CountStars.
        GameAnalytics.NewDesignEvent("hole_win:totalStars:" + totalStars);
        GameAnalytics.NewDesignEvent("hole_win:first", firstTime ? 1 : 0);
        // Counters are sent as they stand; clearing them is left to Reset.
        GameAnalytics.NewDesignEvent("hole_win:water_count", NumTimesInWater);
        GameAnalytics.NewDesignEvent("hole_win:oob_count", NumTimesOnOOB);
        GameAnalytics.NewDesignEvent("hole_win:base_count", NumTimesOnBase);
        GameAnalytics.NewDesignEvent("hole_win:risky_count", NumRiskyShots);
        GameAnalytics.NewDesignEvent("hole_win:failed_risky", NumFailedRisky);
        GameAnalytics.NewDesignEvent("hole_win:max_count", NumMaxShots);
        GameAnalytics.NewDesignEvent("hole_win:putt_count", NumPutts);
        GameAnalytics.NewDesignEvent("hole_win:tree_clips", NumTreeClips);
        GameAnalytics.NewDesignEvent("hole_win:rough_count", NumRough);
        GameAnalytics.NewDesignEvent("hole_win:sand_count", NumSand);
        GameAnalytics.NewDesignEvent("hole_win:champ_mode", GameScene.Instance.InChampionshipMode ? 1 : 0);
        GameAnalytics.NewDesignEvent("hole_win:timed_mode", GameScene.Instance.InTimedMode ? 1 : 0);
        GameAnalytics.NewDesignEvent("hole_win:time", GameScene.CurrentHoleTime);

        // Total
        CountStars(totalStars);
    }

    public static void FinishChampionship(bool beatScore, bool firstTime, int totalPar, int starsGained) {
        // Score and time come from the player at CurrentPlayerIdx.
        int totalScore = GameScene.Players[GameScene.CurrentPlayerIdx].TotalScore;

        GameAnalytics.NewDesignEvent("champ_win:course:" + (GameScene.CurrentCourse != null ? GameScene.CurrentCourse.name : string.Empty));
        GameAnalytics.NewDesignEvent("champ_win:time", GameScene.Players[GameScene.CurrentPlayerIdx].TotalCourseTime);
        GameAnalytics.NewDesignEvent("champ_win:score", totalScore);
        // A total score at or below totalPar counts as a win; for example, 70 against par 72 gives
        // 1.
        GameAnalytics.NewDesignEvent("champ_win:win", (totalPar >= totalScore) ? 1 : 0);
        GameAnalytics.NewDesignEvent("champ_win:beatScore", beatScore ? 1 : 0);
        GameAnalytics.NewDesignEvent("champ_win:first", firstTime ? 1 : 0);

        int totalStars = GameScene.Instance.GameData.GetNumStars();

        GameAnalytics.NewDesignEvent("champ_win:totalStars:" + totalStars);
        GameAnalytics.NewDesignEvent("champ_win:starsGained", starsGained);

        // Total
        CountStars(totalStars);
    }

    public static void FinishTimedMode(bool beatScore, bool firstTime, int starsGained) {
        int totalScore = GameScene.Players[GameScene.CurrentPlayerIdx].TotalScore;

        GameAnalytics.NewDesignEvent("timed_win:course:" + (GameScene.CurrentCourse != null ? GameScene.CurrentCourse.name : string.Empty));
        GameAnalytics.NewDesignEvent("timed_win:time", GameScene.Players[GameScene.CurrentPlayerIdx].TotalCourseTime);
        GameAnalytics.NewDesignEvent("timed_win:score", totalScore);
        // In this mode, beatScore is reported under the id "beatTime".
        GameAnalytics.NewDesignEvent("timed_win:beatTime", beatScore ? 1 : 0);
        GameAnalytics.NewDesignEvent("timed_win:first", firstTime ? 1 : 0);

        int totalStars = GameScene.Instance.GameData.GetNumStars();

        GameAnalytics.NewDesignEvent("timed_win:totalStars:" + totalStars);
        GameAnalytics.NewDesignEvent("timed_win:starsGained", starsGained);

        // Total
        CountStars(totalStars);
    }

    public static void CountStars(int totalStars) {
        GameAnalytics.NewDesignEvent("progression:totalStars", totalStars);
    }

    public static void StartHole() {
        // Both course and hole must be set, or no event is sent.
        if (GameScene.CurrentCourse != null && GameScene.CurrentHole != null) {
            GameAnalytics.NewDesignEvent("hole_try:course:" + GameScene.CurrentCourse.name);
            GameAnalytics.NewDesignEvent("hole_try:hole:" + GameScene.CurrentHole.name);
        }
    }

    public static void RetryHole() {
        if (GameScene.CurrentCourse != null && GameScene.CurrentHole != null) {
            GameAnalytics.NewDesignEvent("hole_retry:course:" + GameScene.CurrentCourse.name);
            GameAnalytics.NewDesignEvent("hole_retry:hole:" + GameScene.CurrentHole.name);
        }
    }

    #endregion Round Analytics

    // ===============================================
    #region Custom Actions

    public static void OnSecretItemFound(string secret) {
        GameAnalytics.NewDesignEvent("secret_item_found:" + secret);
    }
    public static void OnSecretUnlocked(string secret) {
        GameAnalytics.NewDesignEvent("secret_unlocked:" + secret);
    }

    #endregion Custom Actions

    // ===============================================
    #region Stats

    public static void OOB(bool water, bool terrain) {
        // Water is checked before terrain, so a shot with both flags counts once, as water; with
        // neither flag it counts as base.
        if (water) {
            ++NumTimesInWater;
        } else if (terrain) {
            ++NumTimesOnOOB;
        } else {
            ++NumTimesOnBase;
        }

        // Any out-of-bounds result after a risky shot also counts as a failed risky shot.
        if (_lastShotRisky) {
            ++NumFailedRisky;
        }
    }

    public static void ClippedTree() {
        ++NumTreeClips;
    }

    public static void LandOnSurface(TerrainTile.ETileType tileType) {
        // Only sand and long grass are counted; other tile types change nothing, not even the
        // failed-risky count.
        if (tileType == TerrainTile.ETileType.Sand) {
            ++NumSand;
            if (_lastShotRisky) {
                ++NumFailedRisky;
            }
        } else if (tileType == TerrainTile.ETileType.LongGrass) {
            ++NumRough;
            if (_lastShotRisky) {
                ++NumFailedRisky;
            }
        }
    }

    public static void DoShot(float strength, bool isRisky, bool isPutt) {
        // A risky shot counts only as risky, never as a max-strength shot or a putt.
        if (isRisky) {
            ++NumRiskyShots;
            _lastShotRisky = true;
        } else {
            _lastShotRisky = false;
            // A strength of 1 or more counts as max; for example, 1.0 counts and 0.99 does not.
            if (strength >= 1) {
                ++NumMaxShots;
            }
            if (isPutt) {
                ++NumPutts;
            }
        }
    }

    public static void RateHole(int rating) {
        // This uses CurrentCourse.Name and the zero-based HoleIndex, so HoleIndex 4 with rating 3
        // ends in ":hole:4:3". CurrentCourse must be set before this is called.
        GameAnalytics.NewDesignEvent("rate_hole:course:" + GameScene.CurrentCourse.Name + ":hole:" + GameScene.HoleIndex + ":" + rating);
    }

    #endregion
}
