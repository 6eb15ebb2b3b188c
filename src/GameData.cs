using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Fields start at zero and false, which is the state of an unplayed hole.
/// </summary>
[System.Serializable]
public class HoleSaveData
{
    public int BestScore = 0;
    public bool SecretFound = false;
}

[System.Serializable]
public class CourseSaveData
{
    public HoleSaveData[] Holes;
    public int BestScore = 0;
    public int BestTime = 0;
}

/// <summary>
/// The game's data asset, held by GameScene: the courses, the tutorials, the achievements and the
/// lifetime stats. The player's settings are static and kept in PlayerPrefs.
/// </summary>
public class GameData : ScriptableObject
{
    [System.Serializable]
    public class StatsData
    {
        public int NumShots;
        public int NumPowerShots;
        public int NumPerfectShots;
        public int NumPutts;
        public int HolesWon;
        /// <summary>
        /// Sum of score minus par over every hole won.
        /// </summary>
        public int TotalScoreDiff;
        /// <summary>
        /// Seconds.
        /// </summary>
        public float TimePlayed;
    }

    /// <summary>
    /// In order: the index is GameScene.CourseIndex, MatchData.Course and the N of "course_N".
    /// </summary>
    public CourseData[] Courses = new CourseData[0];
    /// <summary>
    /// Localization keys shown while a scene loads.
    /// </summary>
    public string[] Tooltips = new string[0];
    public string BuildNumber;
    public string CourseSelectorScene;
    public string CheatUnlockScene;
    public TutorialData[] Tutorials = new TutorialData[0];
    public Achievement[] Achievements = new Achievement[0];

    [System.NonSerialized]
    public StatsData Stats = new StatsData();
    [System.NonSerialized]
    public bool HasUnlockedAllByCheat = false;

    #region Settings

    public static bool AudioOn
    {
        get { return GetBool("AudioOn", true); }
        set { SetBool("AudioOn", value); }
    }

    /// <summary>
    /// Setting it switches Localization and raises Localization.onLocalize.
    /// </summary>
    public static string Language
    {
        get { return PlayerPrefs.GetString("Language", "English"); }
        set
        {
            PlayerPrefs.SetString("Language", value);
            Localization.Language = value;
            if (Localization.onLocalize != null)
            {
                Localization.onLocalize();
            }
        }
    }

    /// <summary>
    /// Set from the stored preferences, like ToggleUIModeActivated; the game never changes it.
    /// </summary>
    public static bool InvertAimDir
    {
        get { return GetBool("InvertAimDir", false); }
    }

    public static QualitySettingData.Setting QualityType
    {
        get { return (QualitySettingData.Setting)PlayerPrefs.GetInt("QualityType", (int)QualitySettingData.Setting.Medium); }
        set { PlayerPrefs.SetInt("QualityType", (int)value); }
    }

    public static bool ShownAimTutorial
    {
        get { return GetBool("ShownAimTutorial", false); }
        set { SetBool("ShownAimTutorial", value); }
    }

    public static bool ShownRiskyTutorial
    {
        get { return GetBool("ShownRiskyTutorial", false); }
        set { SetBool("ShownRiskyTutorial", value); }
    }

    public static bool PassedCancelTutorial
    {
        get { return GetBool("PassedCancelTutorial", false); }
        set { SetBool("PassedCancelTutorial", value); }
    }

    public static bool DismissedCloudSync
    {
        get { return GetBool("DismissedCloudSync", false); }
        set { SetBool("DismissedCloudSync", value); }
    }

    public static bool TetheredToCloud
    {
        get { return GetBool("TetheredToCloud", false); }
        set { SetBool("TetheredToCloud", value); }
    }

    public static bool ToggleUIModeActivated
    {
        get { return GetBool("ToggleUIModeActivated", false); }
    }

    private static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    private static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    #endregion

    /// <summary>
    /// Every course's free-play, championship and timed-mode stars.
    /// </summary>
    public int GetNumStars()
    {
        int stars = 0;
        for (int i = 0; i < Courses.Length; ++i)
        {
            stars += Courses[i].GetNumFreePlayStars() + Courses[i].GetNumChampionshipStars() + Courses[i].GetNumTimedModeStars();
        }
        return stars;
    }

    public TutorialData GetTutorial(TutorialData.TutorialType type)
    {
        for (int i = 0; i < Tutorials.Length; ++i)
        {
            if (Tutorials[i] != null && Tutorials[i].Type == type)
            {
                return Tutorials[i];
            }
        }
        return null;
    }

    #region Stats

    /// <summary>
    /// A risky shot is a power shot; isPerfect is true for a risky shot released steadily.
    /// </summary>
    public void DoShot(float strength, bool isRisky, bool isPutt, bool isPerfect)
    {
        Stats.NumShots += 1;
        if (isRisky)
        {
            Stats.NumPowerShots += 1;
        }
        if (isPerfect)
        {
            Stats.NumPerfectShots += 1;
        }
        if (isPutt)
        {
            Stats.NumPutts += 1;
        }
        GA.DoShot(strength, isRisky, isPutt);
    }

    public void OOB(bool water, bool terrain)
    {
        GA.OOB(water, terrain);
    }

    public void LandOnSurface(TerrainTile.ETileType surface)
    {
        GA.LandOnSurface(surface);
    }

    public void ResetStats()
    {
        Stats = new StatsData();
    }

    #endregion

    /// <summary>
    /// A championship or timed run starts from an empty card for every player.
    /// </summary>
    public void StartChampMode()
    {
        ResetPlayers();
    }

    public void StartTimedMode()
    {
        ResetPlayers();
    }

    private static void ResetPlayers()
    {
        for (int i = 0; i < GameScene.Players.Count; ++i)
        {
            GameScene.Players[i].Reset();
        }
        GameScene.CurrentPlayerIdx = 0;
    }

    /// <summary>
    /// Clears all progress held in the assets. PlayerData.EraseData clears what is saved.
    /// </summary>
    public void ResetData()
    {
        for (int c = 0; c < Courses.Length; ++c)
        {
            CourseData course = Courses[c];
            course.BestScore = 0;
            course.BestTime = 0;
            for (int h = 0; h < course.Holes.Length; ++h)
            {
                course.Holes[h].BestScore = 0;
                course.Holes[h].ScoreThisRound = 0;
                course.Holes[h].SecretFound = false;
            }
        }
        HasUnlockedAllByCheat = false;
    }
}
