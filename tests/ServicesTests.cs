/*
 * Drives sign-in, cloud save syncing and achievement progress through the game-services and
 * saved-games managers, and checks what the game reads from and writes to one named snapshot. Each
 * test first calls NewServices, which uses reflection to clear static event delegates, singleton
 * instances and CloudSave's static store, so handlers and snapshots from earlier tests do not
 * carry over. Another device's data is planted with PutCloud as a BinaryFormatter-serialized
 * string dictionary. WatchSaves hooks the save-result event to capture what this device writes
 * back, and Read deserializes it. Play is driven either by GameHost command scripts or by Sink,
 * which reports a won hole straight to GameScene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SA.Common.Pattern;
using UnityEngine;
using Xunit;

/// <summary>
/// Sign-in, cloud save and achievements through the game-services and saved-games stand-ins.
/// </summary>
public class ServicesTests
{
    /// <summary>
    /// Snapshot name that PutCloud writes under; the tests expect the game to load this snapshot
    /// and to resolve conflicts against it.
    /// </summary>
    private const string SaveName = "okGolfCloudSave";
    /// <summary>
    /// Popup text as the host's show command renders it; the tests look for it with Contains.
    /// </summary>
    private const string SyncPrompt = "Text: Your cloud save has fewer stars than this device.";

    /// <summary>
    /// Read through the live GameScene on every access, so it reflects the scene that the current
    /// test booted.
    /// </summary>
    private static GameData Data { get { return GameScene.Instance.GameData; } }
    private static CourseData Course1 { get { return Data.Courses[0]; } }

    // A new process for the services: signed out, no saved games, no achievement progress, nothing
    // staged for the cloud.
    private static void NewServices()
    {
        // Only these two manager types are reset; the loop handles their delegate fields and their
        // singleton the same way.
        foreach (Type type in new Type[] { typeof(UM_GameServiceManager), typeof(GooglePlaySavedGamesManager) })
        {
            // Every static non-public delegate field is set to null, which drops all handlers that
            // earlier tests subscribed, including the capture lambdas from WatchSaves.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(null, null);
                }
            }
            // Singleton<T> keeps a separate static _instance for each closed generic type, so the
            // field is looked up on Singleton<type>; setting it to null discards the previous
            // manager along with its snapshots and progress.
            typeof(Singleton<>).MakeGenericType(type).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        // Staged cloud entries start as an empty dictionary rather than null.
        typeof(CloudSave).GetField("_save", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new Dictionary<string, string>());
        typeof(CloudSave).GetField("_cloudSyncBuffer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>
    /// Produces BinaryFormatter bytes, the same format that Read deserializes.
    /// </summary>
    private static byte[] Bytes(object value)
    {
        MemoryStream stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, value);
        return stream.ToArray();
    }

    // Another device's save: key, value, key, value...
    private static void PutCloud(long playedTime, params string[] entries)
    {
        Dictionary<string, string> save = new Dictionary<string, string>();
        // Entries are read in pairs: for "misc", "stars:1" the loop sets save["misc"] = "stars:1".
        // A repeated key keeps its last value, and an odd-length array throws on its final key.
        for (int i = 0; i < entries.Length; i += 2)
        {
            save[entries[i]] = entries[i + 1];
        }
        // playedTime becomes the snapshot's TotalPlayedTime, which the conflict test compares
        // before entry counts.
        GooglePlaySavedGamesManager.Instance.PutSnapshot(SaveName, Bytes(save), playedTime);
    }

    private static string[] Entries(int count)
    {
        // Makes count distinct keys, key0 to key(count - 1), each with the value "value", in the
        // key, value order that PutCloud expects; Entries(2) gives key0, value, key1, value.
        return Enumerable.Range(0, count).SelectMany(i => new string[] { "key" + i, "value" }).ToArray();
    }

    private static Dictionary<string, string> Read(GP_Snapshot snapshot)
    {
        // Casts the deserialized object directly to a string dictionary, so a snapshot holding any
        // other type throws here.
        return (Dictionary<string, string>)new BinaryFormatter().Deserialize(new MemoryStream(snapshot.bytes));
    }

    // The snapshot this device last stored from now on.
    private static Func<GP_Snapshot> WatchSaves()
    {
        // The handler and the returned getter share this captured local. The getter therefore
        // returns the snapshot from the latest save result after this call, or null if there was
        // none; the handler stays subscribed until the next NewServices.
        GP_Snapshot saved = null;
        GooglePlaySavedGamesManager.ActionGameSaveResult += result => saved = result.Snapshot;
        return () => saved;
    }

    private static string CourseSave(int firstHoleBest)
    {
        // Minimal course XML holding only the first hole's best score, in the form the tests
        // compare with PlayerPrefs and look for in saves.
        return "<CourseSaveData><Holes><HoleSaveData><BestScore>" + firstHoleBest + "</BestScore></HoleSaveData></Holes></CourseSaveData>";
    }

    // The ball drops into the scene's hole after this many strokes, as GolfBall reports it.
    private static void Sink(int strokes)
    {
        // The regular hole is the one with no SecretHole; Array.Find returns null if no hole
        // qualifies.
        GolfHole hole = Array.Find(UnityEngine.Object.FindObjectsOfType<GolfHole>(), h => h.SecretHole == null);
        // The score is set before OnHoleWon, and OnHolePostWon runs after it, the same order as in
        // play.
        GameScene.SetCurrentScore(strokes);
        GameScene.OnHoleWon(hole, null);
        GameScene.OnHolePostWon(hole);
    }

    // From the course selector, the first course's timed mode, every hole in three.
    private static void PlayTimedCourse(GameHost host)
    {
        // Opens the first course from the dot menu, taps the screen center and picks timed mode;
        // the frame counts give each step time to take effect.
        host.Run("press DotMenuButton.OnButtonPressed 0", "frames 30", "tap 640 360", "frames 30",
            "press MapSelectorView.OnTimedMode", "frames 120");
        // Stops once GameScene.CurrentHole becomes null; the limit of ten holes bounds the loop if
        // that never happens.
        for (int h = 0; h < 10 && GameScene.CurrentHole != null; ++h)
        {
            Sink(3);
            host.Run("frames 120");
        }
    }

    private static T Registered<T>(string id, Action<T> set) where T : Achievement
    {
        // The caller sets the conditions before Register runs, so they are in place when the
        // achievement is registered.
        T achievement = ScriptableObject.CreateInstance<T>();
        achievement.UniqueID = id;
        set(achievement);
        achievement.Register();
        return achievement;
    }

    private static float Progress(string id)
    {
        // Progress as a percentage: the tests expect 100 when complete, 0 when untouched, and 66.7
        // for two of three.
        return UM_GameServiceManager.Instance.GetAchievementProgress(id);
    }

    [Fact]
    public void SigningInFromTheMenuEnablesOnlinePlayAndLogsIntoTheCloud()
    {
        NewServices();
        GameHost host = World.ToCourseSelector();
        MapSelectorView map = UnityEngine.Object.FindObjectOfType<MapSelectorView>();
        // While signed out, online play is disabled.
        Assert.False(map.PlayOnlineButton.interactable);

        host.Run("press MapSelectorView.OnLeaderboardButton");
        Assert.True(SocialConfig.IsConnected());
        Assert.True(map.PlayOnlineButton.interactable);
        // No saved game: the device tethers at once.
        Assert.True(GameData.TetheredToCloud);
    }

    [Fact]
    public void ACloudSaveWithAtLeastTheDevicesStarsIsApplied()
    {
        NewServices();
        PutCloud(3, "misc", "stars:3", "course_0", CourseSave(2), "stats", "<StatsData><HolesWon>7</HolesWon></StatsData>");
        GameHost host = World.ToCourseSelector();
        // The device holds a best score on another hole. The cloud's three stars are not fewer
        // than the device's, so the cloud save is applied without a prompt.
        Course1.Holes[1].BestScore = 3;
        host.Run("press MapSelectorView.OnLeaderboardButton", "frames 10");

        Assert.Equal(2, Course1.Holes[0].BestScore);
        Assert.Equal(7, Data.Stats.HolesWon);
        // Applied entries are also written to PlayerPrefs under their cloud keys.
        Assert.Equal(CourseSave(2), PlayerPrefs.GetString("course_0"));
        Assert.True(GameData.TetheredToCloud);
        Assert.False(GameUI.Instance.PopupVisible());
    }

    [Fact]
    public void FewerCloudStarsAskAfterSignInFromTheMenuAndYesAppliesThem()
    {
        NewServices();
        PutCloud(1, "misc", "stars:1", "course_0", CourseSave(5));
        GameHost host = World.ToCourseSelector();
        // One cloud star against a device best of 2: nothing is applied until the player answers
        // the prompt.
        Course1.Holes[0].BestScore = 2;
        host.Run("press MapSelectorView.OnLeaderboardButton", "frames 10");
        Assert.Equal(2, Course1.Holes[0].BestScore);
        Assert.Contains(SyncPrompt, host.Run("show"));

        // Confirming applies the cloud best of 5, tethers the device and leaves the dismissed flag
        // clear.
        host.Run("press PopupUI.OnConfirm");
        Assert.Equal(5, Course1.Holes[0].BestScore);
        Assert.True(GameData.TetheredToCloud);
        Assert.False(GameData.DismissedCloudSync);
    }

    [Fact]
    public void SigningInBeforeTheSplashAsksOnceItIsUpAndNoStopsStaging()
    {
        NewServices();
        PutCloud(1, "misc", "stars:1", "course_0", CourseSave(5));
        GameHost host = World.Boot();
        Course1.Holes[0].BestScore = 2;
        // Sign-in comes one frame after boot. The prompt is held until the UI is up, which these
        // 300 frames allow.
        host.Run("frames 1");
        SocialConfig.Connect(false);
        Assert.False(GameUI.Instance.PopupVisible());
        Assert.Contains(SyncPrompt, host.Run("frames 300", "show"));

        // Cancelling keeps the device's score of 2 and sets DismissedCloudSync; after that a save
        // raises no save result, so saved() stays null.
        host.Run("press PopupUI.OnCancel");
        Assert.Equal(2, Course1.Holes[0].BestScore);
        Assert.True(GameData.DismissedCloudSync);
        Func<GP_Snapshot> saved = WatchSaves();
        PlayerData.Save();
        Assert.Null(saved());
    }

    [Fact]
    public void EverySaveCommitsTheStagedDataWithTheStarCount()
    {
        NewServices();
        World.ToFirstHole();
        SocialConfig.Connect(false);
        Func<GP_Snapshot> saved = WatchSaves();
        // Sinking the first hole in two triggers a save. Its played time and its misc entry both
        // carry 3, and the course XML holds the new best.
        Sink(2);

        Assert.Equal(3, saved().meta.TotalPlayedTime);
        Assert.Equal("stars:3", Read(saved())["misc"]);
        Assert.Contains("<BestScore>2</BestScore>", Read(saved())["course_0"]);
    }

    [Fact]
    public void ConflictingSnapshotsResolveToMorePlayedTimeOrMoreEntries()
    {
        NewServices();
        World.Boot().Run("frames 1");
        SocialConfig.Connect(false);
        Course1.Holes[0].BestScore = 2;
        Func<GP_Snapshot> saved = WatchSaves();
        PlayerData.Save();
        // The device's own save sets the baseline entry count, and each conflict below is planted
        // before the next save.
        int entries = Read(saved()).Count;

        // More played time, 4 against this device's 3, wins even with a single entry.
        PutCloud(4, Entries(1));
        PlayerData.Save();
        Assert.Equal(4, saved().meta.TotalPlayedTime);
        // With zero played time but one entry more than the device, the cloud's entries win.
        PutCloud(0, Entries(entries + 1));
        PlayerData.Save();
        Assert.Equal(entries + 1, Read(saved()).Count);
        // Equal time and entries keep this device's.
        PutCloud(3, Entries(entries));
        // The device's own misc entry is kept.
        PlayerData.Save();
        Assert.Equal("stars:3", Read(saved())["misc"]);
    }

    [Fact]
    public void ASnapshotHoldingOtherTypesThanStringsIsRefused()
    {
        NewServices();
        // A dictionary of ints planted under the save name.
        GooglePlaySavedGamesManager.Instance.PutSnapshot(SaveName, Bytes(new Dictionary<string, int> { { "course_0", 1 } }), 9);
        World.ToCourseSelector();
        // Connect is expected to surface the failure as a SerializationException. The device stays
        // untethered, and online play stays enabled after sign-in.
        Assert.Throws<SerializationException>(() => SocialConfig.Connect(false));
        Assert.False(GameData.TetheredToCloud);
        Assert.True(GameUI.Instance.MapSelectorUI.PlayOnlineButton.interactable);
    }

    [Fact]
    public void TheGamesAchievementsAreRegisteredAtStartAndCompleteWhenEarned()
    {
        NewServices();
        World.ToFirstHole();
        // A one-stroke sink completes the built-in HoleInOne achievement, first in GameData's
        // list, while FindSecretHole stays at 0.
        Sink(1);
        Assert.Equal(100f, Progress("HoleInOne"));
        Assert.True(Data.Achievements[0].Completed);
        Assert.Equal(0f, Progress("FindSecretHole"));

        // A secret hole unlocked by its secret objects.
        HoleData secret = Course1.Holes[2];
        secret.IsSecret = secret.SecretFound = true;
        // OnHoleWon with a null hole and the secret's HoleData reports that secret as found.
        GameScene.OnHoleWon(null, secret);
        Assert.Equal(100f, Progress("FindSecretHole"));
    }

    [Fact]
    public void BeatingACoursesBronzeTimeCompletesItsAchievement()
    {
        NewServices();
        GameHost host = World.ToCourseSelector();
        PlayTimedCourse(host);
        // Three strokes on every hole must give a best time above zero and within the bronze
        // target.
        Assert.InRange(Course1.BestTime, 1, Course1.TargetTimeBronze);
        Assert.Equal(100f, Progress("BeatBronzeTime"));
    }

    [Fact]
    public void OneHoleAchievementsJudgeTheHoleJustSunk()
    {
        NewServices();
        World.ToFirstHole();
        string[] ids = { "course", "otherCourse", "hole", "otherHole", "inOne", "belowPar", "secret" };
        Action<AchievementCompleteHoles>[] sets = {
            a => a.InCourse = Course1, a => a.InCourse = Data.Courses[1], a => a.InHole = Course1.Holes[0],
            a => a.InHole = Course1.Holes[1], a => a.HoleInOne = true, a => a.BelowPar = true, a => a.InSecretHoles = true };
        // Seven achievements, one condition each. Sinking course 1's first hole in two meets the
        // course, hole and belowPar conditions only. ids.Where keeps the array's order, so the
        // expected list is in that order.
        for (int i = 0; i < ids.Length; ++i)
        {
            Registered(ids[i], sets[i]);
        }
        Sink(2);
        Assert.Equal(new string[] { "course", "hole", "belowPar" }, ids.Where(id => Progress(id) == 100f));
    }

    [Fact]
    public void ManyHoleAchievementsCountTheSavedBestScores()
    {
        NewServices();
        World.ToFirstHole();
        // Hole 2 already has a best of 2, so after this sink two of course 1's holes are scored.
        // "three" is at 2 / 3 = 66.7 and incomplete, while two holes below par complete
        // twoBelowPar.
        Course1.Holes[1].BestScore = 2;
        AchievementCompleteHoles three = Registered<AchievementCompleteHoles>("three", a => { a.InCourse = Course1; a.Count = 3; });
        AchievementCompleteHoles twoBelowPar = Registered<AchievementCompleteHoles>("twoBelowPar", a => { a.BelowPar = true; a.Count = 2; });
        Sink(2);

        // Unplayed holes do not count.
        Assert.Equal(66.7, Progress("three"), 1);
        Assert.False(three.Completed);
        Assert.True(twoBelowPar.Completed);
    }

    [Fact]
    public void SecretHoleAchievementsCountTheSecretHolesFound()
    {
        NewServices();
        World.Boot().Run("frames 1");
        HoleData first = Course1.Holes[1], second = Course1.Holes[2];
        // Holes 2 and 3 are made secret before the achievements that count them are registered.
        first.IsSecret = second.IsSecret = true;
        AchievementFindSecretHoles named = Registered<AchievementFindSecretHoles>("named", a => a.Hole = second);
        AchievementFindSecretHoles three = Registered<AchievementFindSecretHoles>("three", a => a.Count = 3);

        // After the first secret is found, "named", which waits for the second, stays incomplete,
        // and "three" reads 1 / 3 = 33.3.
        first.SecretFound = true;
        GameScene.OnHoleWon(null, first);
        Assert.False(named.Completed);
        Assert.Equal(33.3, Progress("three"), 1);
        // The second find completes "named", and "three" reaches 2 / 3 = 66.7.
        second.SecretFound = true;
        GameScene.OnHoleWon(null, second);
        Assert.True(named.Completed);
        Assert.Equal(66.7, Progress("three"), 1);
        Assert.False(three.Completed);
    }

    [Fact]
    public void ManyCourseTimeAchievementsCountRecordedTimesWithinBronze()
    {
        NewServices();
        GameHost host = World.ToCourseSelector();
        // A best time at its bronze target counts; courses never timed do not.
        Course1.BestTime = 1;
        Course1.TargetTimeBronze = 1;
        Registered<AchievementBeatTime>("two", a => a.Count = 2);
        PlayTimedCourse(host);
        // 50 is one of the two courses required, since no other course has a recorded time.
        Assert.Equal(50f, Progress("two"));
    }
}
