/*
 * Builds in code the data a game run reads: one GameData holding three courses with their holes, a
 * tutorial per tutorial type and three achievements, plus two surfaces and three quality levels.
 * Create is the entry point; the private helpers Course, NewAchievement, Surface and Quality each
 * make one ScriptableObject whose names and keys are built by joining strings with their
 * arguments. The returned Assets keeps the GameData, both surfaces and the secret hole for direct
 * use, while quality levels are only registered under "Quality/" keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The placeholder assets a build would ship: the game data with two courses of nine holes (the
/// first with a secret tenth, the second locked behind stars), the surfaces, the tutorials, the achievements and the quality levels.
/// </summary>
public class Assets
{
    public const string BootScene = "Boot";
    public const string SplashScene = "Splash";

    public GameData GameData;
    public SurfaceData Fairway;
    public SurfaceData Green;
    public HoleData SecretHole;

    public static Assets Create()
    {
        Assets a = new Assets();
        a.Fairway = Surface("Fairway", false, 0.6f);
        a.Green = Surface("Green", true, 0.4f);

        GameData data = ScriptableObject.CreateInstance<GameData>();
        data.name = "GameData";
        data.BuildNumber = "1.0";
        data.CourseSelectorScene = "CourseSelector";
        data.CheatUnlockScene = "CheatUnlock";
        data.Tooltips = new string[] { "LOC_TOOLTIP_1" };
        // The cheat hole belongs to a hidden course of its own that gives no stars.
        CourseData cheat = Course(3, 0);
        cheat.Hidden = true;
        // Of the nine generated holes only the first is kept, so the hidden course has a single
        // hole.
        cheat.Holes = new HoleData[] { cheat.Holes[0] };
        // The hole keeps its generated name "Course3Hole1" but loads the cheat-unlock scene
        // instead.
        cheat.Holes[0].Scene = data.CheatUnlockScene;
        cheat.Holes[0].GivesStars = false;
        // The first course ends with a secret hole, unlisted until found.
        CourseData first = Course(1, 0);
        a.SecretHole = ScriptableObject.CreateInstance<HoleData>();
        a.SecretHole.name = a.SecretHole.Scene = "Course1Hole10";
        a.SecretHole.IsSecret = true;
        a.SecretHole.IsVisibleWhenHidden = false;
        // Resize copies the nine holes into a ten-slot array, leaving index 9 free for the secret
        // hole.
        Array.Resize(ref first.Holes, first.Holes.Length + 1);
        first.Holes[first.Holes.Length - 1] = a.SecretHole;
        // Course(2, 6) needs six stars; DefaultPosition follows the course number, giving 0, 1 and
        // 2 in this order.
        data.Courses = new CourseData[] { first, Course(2, 6), cheat };

        List<TutorialData> tutorials = new List<TutorialData>();
        foreach (TutorialData.TutorialType type in Enum.GetValues(typeof(TutorialData.TutorialType)))
        {
            TutorialData tutorial = ScriptableObject.CreateInstance<TutorialData>();
            tutorial.name = type.ToString();
            tutorial.Type = type;
            // The key is the upper-cased enum name, e.g. CameraLookHoriz gives
            // "LOC_TUTORIAL_CAMERALOOKHORIZ".
            tutorial.Text = "LOC_TUTORIAL_" + type.ToString().ToUpperInvariant();
            if (type == TutorialData.TutorialType.CameraLookHoriz)
            {
                // On a gamepad this tutorial is the free-look one.
                tutorial.ControllerText = "LOC_TUTORIAL_FREELOOK";
            }
            tutorials.Add(tutorial);
        }
        data.Tutorials = tutorials.ToArray();
        // A hole in one, any secret hole found, any course's bronze time beaten.
        AchievementCompleteHoles holeInOne = NewAchievement<AchievementCompleteHoles>("HoleInOne");
        holeInOne.HoleInOne = true;
        data.Achievements = new Achievement[] { holeInOne, NewAchievement<AchievementFindSecretHoles>("FindSecretHole"),
            NewAchievement<AchievementBeatTime>("BeatBronzeTime") };
        a.GameData = data;

        // Ball shadows are on from Medium up and arc shadows only on High. These levels are not
        // kept on the returned Assets.
        Quality("Low", false, false);
        Quality("Medium", true, false);
        Quality("High", true, true);
        return a;
    }

    /// <summary>
    /// Everything is derived from number: for 2 the course is "Course2" with key
    /// "LOC_COURSE_2_NAME", DefaultPosition 1, and holes "Course2Hole1" to "Course2Hole9", each par
    /// 3 with its scene equal to its name. Gold, silver and bronze times are 60, 90 and 120 for
    /// every course.
    /// </summary>
    private static CourseData Course(int number, int starsRequired)
    {
        CourseData course = ScriptableObject.CreateInstance<CourseData>();
        course.name = "Course" + number;
        course.Name = "LOC_COURSE_" + number + "_NAME";
        course.Location = "LOC_COURSE_" + number + "_LOCATION";
        course.Scene = course.name;
        course.StarsRequired = starsRequired;
        course.DefaultPosition = number - 1;
        course.TargetTimeGold = 60;
        course.TargetTimeSilver = 90;
        course.TargetTimeBronze = 120;
        course.UIBackgroundColor = Color.white;
        course.IconSource = new Sprite();
        course.IconSource.name = course.name;
        course.CanPlayChampionship = true;
        course.Holes = new HoleData[9];
        for (int i = 0; i < course.Holes.Length; ++i)
        {
            HoleData hole = ScriptableObject.CreateInstance<HoleData>();
            hole.name = course.name + "Hole" + (i + 1);
            hole.Name = "LOC_HOLE_NAME_" + (i + 1);
            hole.Scene = hole.name;
            hole.Par = 3;
            course.Holes[i] = hole;
        }
        return course;
    }

    private static T NewAchievement<T>(string id) where T : Achievement
    {
        T achievement = ScriptableObject.CreateInstance<T>();
        // The id serves as both the asset name and the UniqueID.
        achievement.name = id;
        achievement.UniqueID = id;
        return achievement;
    }

    /// <summary>
    /// stickToSurface decides four values at once: a sticking surface (the green) allows no risky
    /// shot, has no bounce, has rest priority 1 and zero pitch. A non-sticking surface (the
    /// fairway) allows risky shots, bounces 0.3, has rest priority 0 and full pitch.
    /// </summary>
    private static SurfaceData Surface(string name, bool stickToSurface, float friction)
    {
        SurfaceData surface = ScriptableObject.CreateInstance<SurfaceData>();
        surface.name = name;
        surface.StickToSurface = stickToSurface;
        surface.AllowsRiskyShot = !stickToSurface;
        surface.Material = new PhysicMaterial();
        surface.Material.dynamicFriction = friction;
        // A putt is hit along the ground.
        surface.PitchMultiplier = stickToSurface ? 0f : 1f;
        surface.RestPriority = stickToSurface ? 1 : 0;
        surface.Bounciness = stickToSurface ? 0f : 0.3f;
        return surface;
    }

    private static void Quality(string level, bool ballShadow, bool arcShadow)
    {
        QualitySettingData quality = ScriptableObject.CreateInstance<QualitySettingData>();
        quality.name = level;
        // Keys come from the upper-cased level, e.g. "Medium" gives "LOC_QUALITY_MEDIUM" and is
        // registered as "Quality/Medium".
        quality.LocName = "LOC_QUALITY_" + level.ToUpperInvariant();
        quality.EnableBallShadow = ballShadow;
        quality.EnableArcShadow = arcShadow;
        Resources.Register("Quality/" + level, quality);
    }
}
