/*
 * Plays turn-based matches through a GameHost against an in-memory UM_TBM_Matchmaker. Helpers seed
 * the server with matches and invitations whose MatchData is built and serialized as the game does
 * it. Other helpers putt the ball to play holes and read back analytics events, the listed matches
 * and the current scene. Tests either open the multiplayer menu and press named handlers, or drive
 * MatchData directly. The matchmaker, Multiplayer and GameAnalytics state is static, so
 * ToCourseSelector and EmptyServer reset it at the start and Dispose clears it at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MultiplayerTests : IDisposable
{
    // The match played last stays current in the game; other tests start without one.
    public void Dispose()
    {
        Multiplayer.CurrentMatch = null;
        // Clears the game's loaded match list as well.
        Multiplayer.Matches.Clear();
    }

    private const string OpenMP = "press MapSelectorView.OnMultiplayerPressed";
    /// <summary>
    /// Pick with no index presses the first listed match, and a trailing number picks another.
    /// </summary>
    private const string Pick = "press MPGameButton.OnGameSelected";
    /// <summary>
    /// Opens the first course's panel and starts championship, which is how these tests begin a
    /// match on course 1.
    /// </summary>
    private static readonly string[] PlayFirstCourse = { "press DotMenuButton.OnButtonPressed 0", "frames 30", "tap 640 360", "frames 30",
        "press MapSelectorView.OnChampionship", "frames 120" };

    // The course selector with an empty match server and no one signed in.
    private static GameHost ToCourseSelector()
    {
        GameHost host = World.ToCourseSelector();
        EmptyServer();
        // Signed out, so the match list stays empty until a test connects or signs in.
        SocialConfig.Disconnect();
        // Cleared so Events sees only this test's analytics.
        GameAnalytics.Events.Clear();
        return host;
    }

    // The game listens to the server once (each boot's GameScene adds its listeners).
    private static void EmptyServer()
    {
        // Every private delegate field on the matchmaker is nulled, dropping handlers from earlier
        // boots, before Multiplayer.Init subscribes again.
        foreach (FieldInfo f in typeof(UM_TBM_Matchmaker).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType.IsSubclassOf(typeof(Delegate))))
        {
            f.SetValue(TBM.Matchmaker, null);
        }
        Multiplayer.Init();
        TBM.Matchmaker.Matches.Clear();
        TBM.Matchmaker.Invitations.Clear();
        // Put seats the local side under this id.
        TBM.Matchmaker.LocalPlayerId = "me";
    }

    private static UM_TBM_Participant Player(string id)
    {
        // The display name capitalizes the first letter, so "ann" shows as Ann.
        return new UM_TBM_Participant { Playerid = id, DisplayName = char.ToUpper(id[0]) + id.Substring(1) };
    }

    // A match of Ann and me on the first course, with our scores a hole, on the server.
    private static UM_TBM_Match Put(string turn, int[] mine, int[] hers)
    {
        // Ids m0, m1 and onward follow the server's match count, so each Put is unique.
        UM_TBM_Match match = new UM_TBM_Match { Id = "m" + TBM.Matchmaker.Matches.Count };
        match.Participants.Add(Player("ann"));
        match.Participants.Add(Player("me"));
        match.CurrentParticipant = match.Participants.Find(p => p.Playerid == turn);
        // Ann is participant 0 and "me" is participant 1, so PlayerData[0] holds her scores, and
        // holes past a given array get 0, meaning unplayed.
        MatchData data = MatchData.Load(match);
        data.Course = 0;
        for (int h = 0; h < 9; ++h)
        {
            data.PlayerData[0].Turns[h].Score = h < hers.Length ? hers[h] : 0;
            data.PlayerData[1].Turns[h].Score = h < mine.Length ? mine[h] : 0;
        }
        match.Data = data.ConvertToByteArray();
        TBM.Matchmaker.Matches.Add(match);
        return match;
    }

    // Putts towards the hole: short ones that stop before it, then one that drops.
    private static void Putt(GameHost host, int strokes)
    {
        GolfBall ball = Object.FindObjectOfType<GolfBall>();
        for (int i = 1; i <= strokes; ++i)
        {
            // Each stroke but the last is a push of 2 that stops short, and the last is 6 and
            // drops. Each stroke gets 60 frames, and the final 100 frames let the hole finish.
            ball.Launch(new Vector3(i < strokes ? 2f : 6f, 0f, 0f), 0.5f, true, false, false);
            host.Run("frames 60");
        }
        host.Run("frames 100");
    }

    private static string[] Events(string prefix)
    {
        // Keys of the analytics events in the order they were sent, filtered by prefix.
        return GameAnalytics.Events.Select(e => e.Key).Where(k => k.StartsWith(prefix)).ToArray();
    }

    private static MPGameButton[] Buttons()
    {
        return Object.FindObjectsOfType<MPGameButton>();
    }

    // Each listed match: the other player, then its hole or result.
    private static string[] Listed()
    {
        return Buttons().Select(b => b.PlayerLabel.text + "|" + b.HolesLabel.text).ToArray();
    }

    private static (string, bool, int) Hole()
    {
        // The scene, whether a replay is showing, and whose turn it is.
        return (Engine.ActiveSceneName, GameScene.WatchingReplay, GameScene.CurrentPlayerIdx);
    }

    [Fact]
    public void PassAndPlayTakesEachHoleInTurnAndKeepsTheCards()
    {
        GameHost host = ToCourseSelector();
        // Offline pass and play for two players is chosen before the course.
        host.Run(OpenMP, "frames 30", "press MapSelectorView.OnOfflinePlayPressed", "press MapSelectorView.On2PlayersChosen", "frames 30");
        Assert.Contains("MPGameTypeText: Pass and play", host.Run("show"));
        host.Run(PlayFirstCourse);
        // Starting logs the course and the mode as two separate events.
        Assert.Equal(new[] { "mp_start:course:Course1", "mp_start:offline:2_players" }, Events("mp_"));

        // Player 0 holes out in 2, then player 1 holes out in 1 on the same hole, and only then
        // does hole 2 load, with player 0 again.
        Putt(host, 2);
        Assert.Equal(("Course1Hole1", false, 1), Hole());
        Putt(host, 1);
        Assert.Equal(("Course1Hole2", false, 0), Hole());
        // The cards against par (3), the first player's highlighted.
        ParBoard[] boards = Object.FindObjectOfType<InGameView>().PlayerBoards;
        // On par 3, a 2 is -1 and a 1 is -2. The second cell is empty, so each string reads score,
        // then total.
        Assert.Equal(new[] { "-1 -1", "-2 -2" }, boards.Take(2).Select(b => b.ScoreItems[0].text + b.ScoreItems[1].text + " " + b.TotalScoreText.text));
        // All four boards are read, and only the first is both active and highlighted.
        Assert.Equal(new[] { true, false, false, false }, boards.Select(b => b.gameObject.activeSelf && b.PlayerNameBackground.activeSelf));

        Putt(host, 1);
        Putt(host, 3);
        // The other seven holes in one each, up to the second player's ninth.
        for (int i = 0; i < 13; ++i)
        {
            Putt(host, 1);
        }
        // Player 0 has 2 + eight 1s = 10. Player 1 has 1 + 3 + six 1s = 10, with the ninth hole
        // unplayed.
        Assert.Equal(new[] { 2, 1, 1, 1, 1, 1, 1, 1, 1 }, GameScene.Players[0].ChampionshipScores.Take(9));
        Assert.Equal(new[] { 1, 3, 1, 1, 1, 1, 1, 1, 0 }, GameScene.Players[1].ChampionshipScores.Take(9));
        Assert.Equal((10, 10), (GameScene.Players[0].TotalScore, GameScene.Players[1].TotalScore));
        ParBoard card = Object.FindObjectOfType<InGameView>().PlayerBoards[0];
        // Each cell is that hole against par 3, and the total is 10 - 27 = -17.
        Assert.Equal("-1 -2 -2 -2 -2 -2 -2 -2 -2 -17", string.Join(" ", card.ScoreItems.Select(t => t.text)) + " " + card.TotalScoreText.text);
        Assert.Empty(Events("mp_finish"));
        // The second player's ninth hole ends the course and logs the finish events.
        Putt(host, 2);
        Assert.Equal("CourseSelector", Engine.ActiveSceneName);
        Assert.Equal(new[] { "mp_finish:course:Course1", "mp_finish:offline:2_players" }, Events("mp_finish"));
    }

    [Fact]
    public void SigningInListsTheMatchesAndInvitations()
    {
        GameHost host = ToCourseSelector();
        Put("me", new int[0], new[] { 3 });
        Put("ann", new[] { 3, 4 }, new[] { 2 }).Participants[0].Outcome = UM_TBM_Outcome.Quit;
        Put("ann", new[] { 3, 2 }, new[] { 2 });
        Put("ann", Enumerable.Repeat(3, 9).ToArray(), Enumerable.Repeat(4, 9).ToArray()).Status = UM_TBM_MatchStatus.COMPLETE;
        // Sent 50 hours ago, so it shows as 2 days ago.
        TBM.Matchmaker.Invitations.Add(new UM_TBM_Invite { Id = "i", Inviter = Player("zed"), CreationTimestamp = DateTime.UtcNow.AddHours(-50), InvitedPlayerId = "me" });
        // Another player's match and invitation are not listed.
        TBM.Matchmaker.Matches.Add(new UM_TBM_Match { Id = "x", Participants = { Player("ann"), Player("zed") } });
        TBM.Matchmaker.Invitations.Add(new UM_TBM_Invite { Id = "y", Inviter = Player("ann"), InvitedPlayerId = "zed" });
        host.Run(OpenMP, "frames 30");
        // No one is signed in, so nothing is listed until the misc button is pressed.
        Assert.Empty(Buttons());

        host.Run("press MapSelectorView.OnMiscButtonPressed", "frames 30");
        MPGameButton[] list = Buttons();
        // The invitation comes first, then the matches in the order they were put on the server.
        Assert.Equal(new[] { "Zed|Invitation|2 days ago", "Ann|Hole 1|0 minutes ago", "Ann|Your opponent quit|0 minutes ago",
            "Ann|Hole 2|0 minutes ago", "Ann|You win!|0 minutes ago" }, list.Select(b => b.PlayerLabel.text + "|" + b.HolesLabel.text + "|" + b.TimeSince.text));
        MPGameButton b1 = list[1];
        // Frame colours of the four matches: my turn, finished for the quit, their turn, finished.
        Assert.Equal(new[] { b1.YourTurnColor, b1.FinishedColor, b1.TheirTurnColor, b1.FinishedColor }, list.Skip(1).Select(b => b.Frame.color));
    }

    [Fact]
    public void AnInvitationAsksThenDecliningDropsItAndAcceptingStartsTheMatch()
    {
        GameHost host = ToCourseSelector();
        // Only the bytes are kept. Ann's 2 on hole 1 becomes the invitation's data, and the match
        // itself is cleared from the server.
        byte[] annPlayedOne = Put("me", new int[0], new[] { 2 }).Data;
        TBM.Matchmaker.Matches.Clear();
        TBM.Matchmaker.Invitations.Add(new UM_TBM_Invite { Id = "i1", Inviter = Player("ann"), Data = annPlayedOne, CreationTimestamp = DateTime.UtcNow, InvitedPlayerId = "me" });
        TBM.Matchmaker.Invitations.Add(new UM_TBM_Invite { Id = "i2", Inviter = Player("bob"), CreationTimestamp = DateTime.UtcNow, InvitedPlayerId = "me" });
        SocialConfig.Connect(false);
        // Pick 1 is Bob's invitation, the second one listed.
        host.Run(OpenMP, "frames 30", Pick + " 1");
        Assert.Contains("Text: Bob has invited you to a match. Accept?", host.Run("show"));
        // Declining removes Bob's invitation from the server and its button from the list.
        host.Run("press PopupUI.OnCancel");
        Assert.Equal("i1", TBM.Matchmaker.Invitations.Single().Id);
        Assert.Single(Buttons());

        // Accepting Ann's invitation makes it the current match under her id, i1.
        host.Run(Pick, "press PopupUI.OnConfirm", "frames 30");
        Assert.Empty(TBM.Matchmaker.Invitations);
        Assert.Equal("i1", Multiplayer.CurrentMatch.Match.Id);
        // Ann's first hole is shown before mine.
        Assert.Equal(("Course1Hole1", true, 0), Hole());
    }

    [Fact]
    public void AnInvitationWithNoInviterAsksWithTheNameItsButtonShows()
    {
        GameHost host = ToCourseSelector();
        TBM.Matchmaker.Invitations.Add(new UM_TBM_Invite { Id = "i", CreationTimestamp = DateTime.UtcNow, InvitedPlayerId = "me" });
        SocialConfig.Connect(false);
        host.Run(OpenMP, "frames 30", Pick);
        Assert.Contains("Text: Invitation has invited you to a match. Accept?", host.Run("show"));
    }

    [Fact]
    public void SelectingAMatchShowsBothCardsAndWhetherItCanBePlayed()
    {
        GameHost host = ToCourseSelector();
        Put("me", new[] { 3 }, new[] { 2, 4 });
        // The server says it is my turn, but I am a hole ahead.
        Put("me", new[] { 3, 3 }, new[] { 2 });
        SocialConfig.Connect(false);
        host.Run(OpenMP, "frames 30", Pick);
        MapSelectorView map = Object.FindObjectOfType<MapSelectorView>();
        Assert.Contains("MPMatchNameText: Green Valley", host.Run("show"));
        // Unplayed cells read as "-", and the totals are 3 and 2 + 4 = 6.
        Assert.Equal(new[] { "You 3 - - - - - - - - 3", "Ann 2 4 - - - - - - - 6" }, new[] { map.YourMPGameParBoard, map.TheirMPGameParBoard }.Select(b =>
            b.PlayerNameText.text + " " + string.Join(" ", b.ScoreItems.Select(t => t.text == "" ? "-" : t.text)) + " " + b.TotalScoreText.text));
        Assert.Equal((true, false), (map.PlayMatchButton.gameObject.activeSelf, map.WaitForMatchButton.gameObject.activeSelf));

        // The second match puts me ahead, so Play gives way to Wait.
        host.Run(Pick + " 1");
        Assert.Equal((false, true), (map.PlayMatchButton.gameObject.activeSelf, map.WaitForMatchButton.gameObject.activeSelf));
    }

    [Fact]
    public void TheOpponentsRecordedShotsAreReplayedBeforeMyHole()
    {
        GameHost host = ToCourseSelector();
        UM_TBM_Match match = new UM_TBM_Match { Id = "m" };
        match.Participants.Add(Player("ann"));
        match.Participants.Add(Player("me"));
        // Ann holds the first turn.
        match.CurrentParticipant = match.Participants[0];
        TBM.Matchmaker.Matches.Add(match);
        // Ann starts the match on her device and plays the first hole in two strokes.
        TBM.Matchmaker.LocalPlayerId = "ann";
        SocialConfig.Connect(false);
        // Signed in as ann, she opens the match and plays. Her two strokes are recorded, and the
        // turn passes to me.
        host.Run(OpenMP, "frames 30", Pick, "press MapSelectorView.OnPlayMatch");
        host.Run(PlayFirstCourse);
        Putt(host, 2);
        Assert.Equal("me", match.CurrentParticipant.Playerid);

        TBM.Matchmaker.LocalPlayerId = "me";
        // Back as me, opening the match replays Ann's hole first.
        host.Run(OpenMP, "frames 30", Pick, "press MapSelectorView.OnPlayMatch", "frames 30");
        Assert.Equal(("Course1Hole1", true, 0), Hole());
        GolfBall ball = Object.FindObjectOfType<GolfBall>();
        List<double> stops = new List<double>();
        // Samples every 15 frames, at most 20 times, and notes each new resting x rounded to 0.1.
        for (int i = 0; i < 20 && !ball.GotHole; ++i)
        {
            host.Run("frames 15");
            double x = Math.Round(ball.transform.position.x, 1);
            if (ball.IsResting() && (stops.Count == 0 || stops.Last() != x))
            {
                stops.Add(x);
            }
        }
        // The replay rests at 2.5 and then at 3.6 before the ball drops, matching the two strokes
        // Ann played.
        Assert.Equal(new[] { 2.5, 3.6 }, stops);
        Assert.True(ball.GotHole);
        host.Run("frames 120");
        // After the replay the same hole loads for me as player 1, and Ann's 2 is on her card.
        Assert.Equal(("Course1Hole1", false, 1), Hole());
        Assert.Equal(2, GameScene.Players[0].ChampionshipScores[0]);
    }

    [Fact]
    public void PlayingOnMyTurnReplaysHerHoleThenLoadsMyNextOneAndFinishingItEndsTheTurn()
    {
        GameHost host = ToCourseSelector();
        UM_TBM_Match match = Put("me", new[] { 3 }, new[] { 2, 4 });
        SocialConfig.Connect(false);
        host.Run(OpenMP, "frames 30", Pick, "press MapSelectorView.OnPlayMatch", "frames 30");
        Assert.Equal(("Course1Hole1", true, 0), Hole());
        host.Run("frames 150");
        Assert.Equal(("Course1Hole2", false, 1), Hole());
        Putt(host, 2);
        Assert.Equal("CourseSelector", Engine.ActiveSceneName);
        // Caught up with Ann, I go on.
        Assert.Equal("me", match.CurrentParticipant.Playerid);
        MatchData sent = MatchData.Load(match);
        // My card holds 3, then the 2 just played, and hole 3 is still 0.
        Assert.Equal(new[] { 3, 2, 0 }, sent.PlayerData[1].Turns.Take(3).Select(t => t.Score));
        // Both strokes of hole 2 are stored as shots.
        Assert.Equal(2, sent.PlayerData[1].Turns[1].Shots.Count);
    }

    [Fact]
    public void AMatchReloadedWhileWaitingForAnOpponentHandsOnMyFirstHoleWithItsShots()
    {
        GameHost host = ToCourseSelector();
        // The match has only me, waiting for an opponent.
        UM_TBM_Match match = new UM_TBM_Match { Id = "m", Participants = { Player("me") } };
        match.CurrentParticipant = match.Participants[0];
        MatchData data = MatchData.Load(match);
        data.Course = 0;
        match.Data = data.ConvertToByteArray();
        TBM.Matchmaker.Matches.Add(match);
        SocialConfig.Connect(false);
        host.Run(OpenMP, "frames 30", Pick, "press MapSelectorView.OnPlayMatch", "frames 30");
        Putt(host, 2);
        // With no opponent, finishing hole 1 leaves no current participant.
        Assert.Null(match.CurrentParticipant);
        MatchData sent = MatchData.Load(match);
        // The hole's score and both of its shots are stored.
        Assert.Equal((2, 2), (sent.PlayerData[0].Turns[0].Score, sent.PlayerData[0].Turns[0].Shots.Count));
    }

    // The signed-in player opens their match, watches the other's last hole where there is one
    // (marked *), then plays their next hole.
    private static string PlayOn(GameHost host, string player, int strokes)
    {
        host.Run("player " + player, OpenMP, "frames 30", Pick, "press MapSelectorView.OnPlayMatch", "frames 30");
        // Recorded before the wait, because the loop below runs until WatchingReplay turns false.
        string turn = player + (GameScene.WatchingReplay ? "*" : "");
        // Waits up to 20 times 30 frames for the replay to end, then 60 frames more before
        // putting.
        for (int i = 0; i < 20 && GameScene.WatchingReplay; ++i)
        {
            host.Run("frames 30");
        }
        host.Run("frames 60");
        Putt(host, strokes);
        return turn;
    }

    [Fact]
    public void TwoPlayersOnTheServerPlayAnInvitedMatchInTurnsToItsEnd()
    {
        GameHost host = ToCourseSelector();
        // Signed in as local, the host invites ann from the options. Accepting the listed
        // invitation starts the match, and local plays hole 1 in 3.
        host.Run("player local", "invite ann", "press MapSelectorView.OnToggleOptions", "frames 30", "press MapSelectorView.OnMiscButtonPressed");
        host.Run(OpenMP, "frames 30", Pick, "press PopupUI.OnConfirm", "frames 30");
        host.Run(PlayFirstCourse);
        Putt(host, 3);
        UM_TBM_Match match = TBM.Matchmaker.Matches.Single();
        host.Run("player ann", OpenMP, "frames 30");
        // Ann's list shows local, the other player, at hole 1.
        Assert.Equal(new[] { "local|Hole 1" }, Listed());
        host.Run(OpenMP, "frames 30");

        // Each catches up on the other's hole, then plays the next one, and the turn passes.
        List<string> turns = new List<string>();
        // The cap of 20 turns stops a match that never ends.
        while (match.Status == UM_TBM_MatchStatus.ACTIVE && turns.Count < 20)
        {
            string player = match.CurrentParticipant.Playerid;
            // Ann takes 2 a hole and local takes 3, so Ann's 18 beats local's 27.
            turns.Add(PlayOn(host, player, player == "ann" ? 2 : 3));
        }
        // Each player plays nine holes: local's first came before the loop, and the closing ann*
        // watches local's ninth hole, then plays hers, which completes the match.
        Assert.Equal("ann* ann local* local ann* ann local* local ann* ann local* local ann* ann local* local ann*", string.Join(" ", turns));
        host.Run(OpenMP, "frames 30");
        Assert.Equal(new[] { "local|You win!" }, Listed());
        // Local refreshes to see the loss from the other side.
        host.Run("player local", "press MapSelectorView.RefreshMatches");
        Assert.Equal(new[] { "ann|You lost" }, Listed());
    }

    [Fact]
    public void ANewMatchLetsMeChooseTheCourseThenWaitsForAnOpponentWhoseQuickMatchJoinsIt()
    {
        GameHost host = ToCourseSelector();
        // The cheat unlocks course 2 for the online match.
        GameScene.Instance.GameData.HasUnlockedAllByCheat = true;
        SocialConfig.Connect(false);
        host.Run(OpenMP, "frames 30", "press MapSelectorView.OnOnlinePlayPressed", "frames 30");
        Assert.Contains("MPGameTypeText: Online", host.Run("show"));
        // Dot 1 chooses course 2.
        host.Run("press DotMenuButton.OnButtonPressed 1", "frames 30", "tap 640 360", "frames 30", "press MapSelectorView.OnChampionship", "frames 120");
        Assert.Equal(("Course2Hole1", true), (Engine.ActiveSceneName, GameScene.InOnlineGame));
        Assert.Equal(new[] { "mp_start:course:Course2", "mp_start:online" }, Events("mp_"));
        // A firmer putt on the wet green.
        Object.FindObjectOfType<GolfBall>().Launch(new Vector3(11f, 0f, 0f), 0.5f, true, false, false);
        host.Run("frames 160");
        UM_TBM_Match match = TBM.Matchmaker.Matches.Single();
        // A new online match has no opponent yet, so no one holds the turn.
        Assert.Null(match.CurrentParticipant);
        MatchData sent = MatchData.Load(match);
        // Course index 1, a hole in one, and a single recorded shot.
        Assert.Equal((1, 1, 1), (sent.Course, sent.PlayerData[0].Turns[0].Score, sent.PlayerData[0].Turns[0].Shots.Count));

        // Ann's quick match joins mine, with the turn, and shows her my first hole.
        host.Run("player ann", OpenMP, "frames 30", "press MapSelectorView.OnOnlinePlayPressed", "frames 30");
        Assert.Equal(new[] { "me", "ann" }, match.Participants.Select(p => p.DisplayName));
        Assert.Equal(("Course2Hole1", true, 0), Hole());
        // Her quick match joined mine rather than creating a second.
        Assert.Single(TBM.Matchmaker.Matches);
    }

    [Fact]
    public void QuittingAsksThenQuitsInOrOutOfTurnAndRemovesTheMatch()
    {
        GameHost host = ToCourseSelector();
        // It is my turn in mine and Ann's turn in hers.
        UM_TBM_Match mine = Put("me", new int[0], new[] { 3 });
        UM_TBM_Match hers = Put("ann", new[] { 3, 3 }, new[] { 3 });
        SocialConfig.Connect(false);
        host.Run(OpenMP, "frames 30", Pick, "press MapSelectorView.OnQuitMatch");
        Assert.Contains("Text: Quit this match?", host.Run("show"));
        // Cancelling keeps both matches.
        host.Run("press PopupUI.OnCancel", "frames 30");
        Assert.Equal(2, Buttons().Length);
        // Quitting on my turn marks me Quit and hands the turn to Ann.
        host.Run("press MapSelectorView.OnQuitMatch", "press PopupUI.OnConfirm", "frames 30");
        Assert.Equal((UM_TBM_Outcome.Quit, "ann"), (mine.Participants[1].Outcome, mine.CurrentParticipant.Playerid));
        Assert.Single(Buttons());

        // Picks the remaining match, on Ann's turn, and quits it out of turn.
        host.Run(Pick, "press MapSelectorView.OnQuitMatch", "press PopupUI.OnConfirm", "frames 30");
        Assert.Equal(UM_TBM_Outcome.Quit, hers.Participants[1].Outcome);
        Assert.Empty(Buttons());

        // Ann still has both, and quits one of them too.
        host.Run("player ann", "press MapSelectorView.RefreshMatches");
        Assert.Equal(new[] { "Me|Your opponent quit", "Me|Your opponent quit" }, Listed());
        host.Run(Pick, "press MapSelectorView.OnQuitMatch", "press PopupUI.OnConfirm", "frames 30");
        // She quits the first match listed, the one that was mine, and one button remains.
        Assert.Equal(UM_TBM_Outcome.Quit, mine.Participants[0].Outcome);
        Assert.Single(Buttons());
    }

    [Fact]
    public void MyLastOfNineHolesWinsLosesOrTiesByTheLowerTotal()
    {
        World.Boot();
        EmptyServer();
        // Eight 3s make 24, and a ninth of 2, 3 or 4 makes 26, 27 or 28 against Ann's 27: win, tie
        // or loss.
        foreach (var (last, outcome) in new[] { (2, UM_TBM_Outcome.WIN), (3, UM_TBM_Outcome.TIE), (4, UM_TBM_Outcome.LOSS) })
        {
            UM_TBM_Match match = Put("me", Enumerable.Repeat(3, 8).ToArray(), Enumerable.Repeat(3, 9).ToArray());
            MatchData data = MatchData.Load(match);
            // Copies the match scores into GameScene.Players so the last hole can be set there,
            // and the local index makes EndTurn score my side.
            data.CopyIntoPlayerInfo();
            GameScene.CurrentPlayerIdx = data.LocalPlayerIdx;
            GameScene.Players[1].ChampionshipScores[8] = last;
            data.EndTurn();
            Assert.Equal((UM_TBM_MatchStatus.COMPLETE, outcome), (match.Status, match.Participants[1].Outcome));
        }
    }

    [Fact]
    public void MatchDataIsReadBackThroughTheBinderWhichRefusesOtherTypes()
    {
        World.Boot();
        EmptyServer();
        UM_TBM_Match match = Put("ann", new[] { 4 }, new[] { 3 });
        MatchData data = MatchData.Load(match);
        GameScene.CurrentPlayerIdx = 1;
        GameScene.HoleIndex = 1;
        // Player 1's shot on hole index 1, with one timed position.
        data.AddShot(new Vector3(1f, 2f, 3f), Vector3.right, 5f, true, true, -1).AddShotTimeData(Vector3.one, Vector3.up);
        match.Data = data.ConvertToByteArray();
        MatchData back = MatchData.Load(match);
        // Course 0, two players, me as local at index 1 and Ann at index 0, with first-hole scores
        // of 4 and 3.
        Assert.Equal((0, 2, 1, 0, 4, 3), (back.Course, back.NumPlayers, back.LocalPlayerIdx, back.OpponentPlayerIdx,
            back.PlayerData[1].Turns[0].Score, back.PlayerData[0].Turns[0].Score));
        MatchData.ShotData shot = back.PlayerData[1].Turns[1].Shots.Single();
        // The stored strength 5, the risky flag and tile -1 come back after the round trip.
        Assert.Equal((Vector3.one, 5f, true, -1), (shot.TimeData[0].Pos.ToVector3(), shot.ActualStrength(), shot.IsRisky(), shot.TileIndex));

        MemoryStream other = new MemoryStream();
        // A list serialized with BinaryFormatter is a different type, which Load turns away as
        // null.
        new BinaryFormatter().Serialize(other, new List<int> { 1 });
        match.Data = other.ToArray();
        Assert.Null(MatchData.Load(match));
        // LoadMatches leaves out a match whose data does not load.
        Multiplayer.LoadMatches();
        Assert.Empty(Multiplayer.Matches);
    }

    [Fact]
    public void AParBoardShowsThePlayedHolesAsStrokesOrAgainstPar()
    {
        // Nine holes of par 4 and a secret tenth.
        CourseData course = ScriptableObject.CreateInstance<CourseData>();
        course.Holes = Enumerable.Range(0, 10).Select(i => ScriptableObject.CreateInstance<HoleData>()).ToArray();
        Array.ForEach(course.Holes, h => h.Par = 4);
        course.Holes[9].IsSecret = true;
        // A board built by hand with nine cells and a total.
        ParBoard board = new GameObject("board").AddComponent<ParBoard>();
        board.ScoreItems = Enumerable.Range(0, 9).Select(i => new GameObject("cell").AddComponent<Text>()).ToArray();
        board.TotalScoreText = new GameObject("total").AddComponent<Text>();
        Func<string> cells = () => string.Join(" ", board.ScoreItems.Select(t => t.text == "" ? "." : t.text)) + " = " + board.TotalScoreText.text;
        // Two holes played, 3 and 6, against par 4.
        PlayerInfo player = new PlayerInfo { ChampionshipScores = new[] { 3, 6, 0, 0, 0, 0, 0, 0, 0 }, NumHolesPlayed = 2 };

        board.UpdateForPlayerCourse(player, course);
        // Against par, 3 is -1 and 6 is +2 for a total of +1, and unplayed cells are empty.
        Assert.Equal("-1 +2 . . . . . . . = +1", cells());
        // With ShowTotalScores on, the cells and total show strokes instead: 3 + 6 + 4 = 13.
        board.ShowTotalScores = true;
        player.ChampionshipScores[2] = 4;
        player.NumHolesPlayed = 3;
        board.UpdateForPlayerCourse(player, course, course.Holes[2]);
        Assert.Equal("3 6 4 . . . . . . = 13", cells());
        player.ChampionshipScores = Enumerable.Repeat(4, 9).ToArray();
        player.NumHolesPlayed = 9;
        board.UpdateForPlayerCourse(player, course);
        // All nine holes at 4 make 36, and the secret tenth hole has no cell.
        Assert.Equal("4 4 4 4 4 4 4 4 4 = 36", cells());
    }
}
