/*
 * Plays the first hole through the GameHost and checks the PlayerCamera rig, the GolfBall's
 * physics, the displayed state and the sounds MasterAudio records. ToHole enters the hole with the
 * aim, risky and cancel tutorials marked as seen and clears earlier sounds, so every sound
 * assertion sees only its own test's sounds. Pull turns a pull measured in pixels into a drag that
 * starts on the ball's screen point. ToFairway moves the ball onto a fairway block, and Putt
 * launches the ball directly without any drag. Positions are compared with Tee, where the ball
 * starts and where it goes back after going out of bounds.
 */
using System;
using System.Globalization;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a hole: looking around, aiming, shooting, the putt's roll and rest, out of bounds and
/// the ball in the hole. The ball starts on the first hole's green, three tiles before the hole
/// along +x; the camera looks along +x.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// The tests pair this point with block 2,3 when they move the ball back. The out-of-bounds
    /// tests expect the ball to return to it exactly.
    /// </summary>
    private static readonly Vector3 Tee = new Vector3(2.5f, 0.075f, 3.5f);

    // The first hole with the tutorials already passed, so aiming works at once.
    private static GameHost ToHole(out PlayerCamera rig)
    {
        // The tutorial flags are set before the tap enters the hole, so the first pull aims at
        // once.
        GameHost host = World.ToHoleSelector();
        GameData.ShownAimTutorial = true;
        GameData.ShownRiskyTutorial = true;
        GameData.PassedCancelTutorial = true;
        host.Run("tap 640 360", "frames 120");
        MasterAudio.PlayedSounds.Clear();
        rig = UnityEngine.Object.FindObjectOfType<PlayerCamera>();
        return host;
    }

    // Presses on the ball and pulls down by dy pixels (and sideways by dx), then releases unless held.
    private static string Pull(GameHost host, PlayerCamera rig, float dy, float dx = 0f, bool hold = false)
    {
        // The drag runs from the ball's screen point to dy pixels lower and dx to the side in 5
        // steps. With hold, the press stays down until a later release. InvariantCulture keeps the
        // decimal points in the command whatever the machine's locale.
        Vector3 p = rig.CameraObj.WorldToScreenPoint(rig.Ball.transform.position);
        return host.Run(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} 5", hold ? "hold" : "drag",
            p.x, p.y, p.x + dx, p.y - dy), "show");
    }

    // The ball placed on the fairway tile beside the tee, the camera settled on it.
    private static void ToFairway(GameHost host, GolfBall ball)
    {
        // OverrideCurrentBlock sets the surface the ball counts as on to match the new position.
        // The 40 frames let the camera settle on it.
        ball.MovePosition(new Vector3(2.5f, 0.075f, 0.5f));
        ball.OverrideCurrentBlock(GameObject.Find("Block 2,0").GetComponent<TerrainBlock>());
        host.Run("frames 40");
    }

    private static void Putt(GolfBall ball, Vector3 velocity)
    {
        ball.Launch(velocity, 1f, true, false, false);
    }

    [Fact]
    public void ADragAwayFromTheBallTurnsTheCameraAndTheTurnEasesOut()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        // A drag starting away from the ball turns the camera instead of aiming, and the yaw keeps
        // growing for some frames after the release.
        host.Run("drag 200 360 400 300 5");
        Vector3 released = rig.transform.eulerAngles;
        Assert.True(released.y > 100f && released.x > 45f && released.x <= rig.MaxPitch);
        host.Run("frames 10");
        Assert.True(rig.transform.eulerAngles.y > released.y + 1f);
        Vector3 eased = rig.transform.eulerAngles;
        // A long upward drag pins the pitch at MinPitch and leaves the yaw where the ease-out
        // ended. No stroke is counted.
        host.Run("drag 200 100 200 700 5", "frames 30");
        Assert.Equal(rig.MinPitch, rig.transform.eulerAngles.x, 3);
        Assert.Equal(eased.y, rig.transform.eulerAngles.y, 3);
        Assert.Equal(0, GameScene.CurrentScore);
    }

    [Fact]
    public void ScrollAndPinchChangeTheCameraHeightWithinItsLimitsAndEaseBack()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        Func<float> height = () => rig.CameraObj.transform.localPosition.magnitude;
        // A scroll of 2 lowers the height to IdleHeight minus 6. A scroll of -20 overshoots to
        // MaxIdleHeight plus the stretch buffer for one frame, then eases back to MaxIdleHeight.
        Input.mouseScrollDelta = new Vector2(0f, 2f);
        host.Run("frames 40");
        Assert.Equal(rig.IdleHeight - 6f, height(), 2);
        Input.mouseScrollDelta = new Vector2(0f, -20f);
        host.Run("frames 1");
        Assert.Equal(rig.MaxIdleHeight + rig.IdleHeightStretchBuffer, height(), 2);
        host.Run("frames 40");
        Assert.Equal(rig.MaxIdleHeight, height(), 2);

        Touch a = new Touch();
        Touch b = new Touch();
        // Two touches spread from 80 to 480 pixels apart over 11 frames. The height ends within
        // the stretch buffer below NearHeight and eases back to NearHeight after the fingers lift.
        for (int i = 0; i <= 10; ++i)
        {
            a.position = new Vector2(600 - 20 * i, 200);
            b.position = new Vector2(680 + 20 * i, 200);
            Input.SetTouches(a, b);
            host.Run("frames 1");
        }
        Assert.InRange(height(), rig.NearHeight - rig.IdleHeightStretchBuffer, rig.NearHeight);
        Input.SetTouches();
        host.Run("frames 45");
        Assert.Equal(rig.NearHeight, height(), 2);
    }

    [Fact]
    public void PullingBackOnTheGreenShowsThePuttLineAndTheReleasePutts()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        // A 60-pixel hold on the green gives an aim line but no impact marker.
        string shown = Pull(host, rig, 60f, 0f, true);
        Assert.Contains("aim line: to ", shown);
        Assert.DoesNotContain("impact marker", shown);
        // Index 19 is the arc's twentieth point. It lies along +x at the tee's z and at height
        // 0.1, so the putt line stays flat on the green.
        Vector3 end = rig.PredictionArc.GetPosition(19);
        Assert.True(end.x > Tee.x + 0.1f && Mathf.Abs(end.z - Tee.z) < 0.01f && Mathf.Abs(end.y - 0.1f) < 0.01f);

        shown = host.Run("release", "show");
        Assert.Contains("strokes: 1", shown);
        Assert.DoesNotContain("aim line", shown);
        Vector3 v = rig.Ball.RigidBody.velocity;
        // The putt has no vertical speed and little sideways drift. It counts as one shot and one
        // putt but no power shot, and it plays PuttWeak.
        Assert.True(v.x > 0f && Mathf.Abs(v.z) < v.x * 0.2f && v.y == 0f);
        GameData.StatsData stats = GameScene.Instance.GameData.Stats;
        Assert.Equal(new[] { 1, 1, 0 }, new[] { stats.NumShots, stats.NumPutts, stats.NumPowerShots });
        Assert.Equal(new[] { "PuttWeak" }, MasterAudio.PlayedSounds.ToArray());
    }

    [Fact]
    public void AFullShotShowsTheArcAndTheImpactMarkerWhereItWouldLand()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        // From the fairway, even a 40-pixel pull gives a full shot with an arc and an impact
        // marker at the ball's z.
        ToFairway(host, rig.Ball);
        string shown = Pull(host, rig, 40f, 0f, true);
        Assert.Contains("aim line: to ", shown);
        Vector3 marker = rig.ImpactProjector.transform.position;
        Assert.Equal(10.1f, marker.y, 3);
        Assert.True(Mathf.Abs(marker.z - 0.5f) < 0.01f);
        // The arc rises and falls onto the ground just short of the marker.
        Vector3 last = rig.PredictionArc.GetPosition(23);
        Assert.True(rig.PredictionArc.GetPosition(2).y > 0.3f && last.y < 0.2f && last.x < marker.x && marker.x < last.x + 0.5f);

        shown = host.Run("release", "show");
        Assert.Contains("strokes: 1", shown);
        Assert.Contains("resting: false", shown);
        // After the release the ball rises and moves along +x, so it is not resting.
        Assert.True(rig.Ball.RigidBody.velocity.y > 0f && rig.Ball.RigidBody.velocity.x > 0f);
        Assert.Equal(new[] { "HitBallWeak" }, MasterAudio.PlayedSounds.ToArray());
    }

    [Fact]
    public void ARiskyShotWhereTheSurfaceAllowsIt()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        // A surface's own sound wins over the ball's.
        UnityEngine.Object.FindObjectOfType<TerrainConfig>().GetSurfaceDataFromIndex(2).HitBallSoundOverride = "GreenHit";
        // On the green a 300-pixel pull counts no power shot and plays the overriding surface
        // sound. From the fairway the same pull counts a power shot and plays HitBallStrong.
        Pull(host, rig, 300f);
        Assert.Equal(new[] { "GreenHit" }, MasterAudio.PlayedSounds.ToArray());
        Assert.Equal(0, GameScene.Instance.GameData.Stats.NumPowerShots);
        ToFairway(host, rig.Ball);
        MasterAudio.PlayedSounds.Clear();
        Pull(host, rig, 300f);
        Assert.Equal(1, GameScene.Instance.GameData.Stats.NumPowerShots);
        Assert.Equal(new[] { "HitBallStrong" }, MasterAudio.PlayedSounds.ToArray());
    }

    [Fact]
    public void PulledIntoTheBottomMarginOrPastTheSidesTheCancelPromptShowsAndNothingLaunches()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        // A 350-pixel pull reaches the bottom margin. A 100-pixel pull taken 620 pixels to the
        // side passes the side edge. Neither release launches the ball: no stroke, the ball still
        // resting and no sound.
        Assert.Contains("cancel prompt: shown", Pull(host, rig, 350f, 0f, true));
        Assert.DoesNotContain("cancel prompt", host.Run("release", "show"));
        Assert.Contains("cancel prompt: shown", Pull(host, rig, 100f, 620f, true));
        string shown = host.Run("release", "frames 30", "show");
        Assert.Contains("strokes: 0", shown);
        Assert.Contains("resting: true", shown);
        Assert.Empty(MasterAudio.PlayedSounds);
    }

    [Fact]
    public void WithTheScreenDpiTheBallIsTouchedWithinAQuarterInchAndTheCancelMarginIsInInches()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        // At 400 dpi a 300-pixel pull already shows the cancel prompt, while the same pull
        // launched a shot in the risky-shot test.
        Screen.dpi = 400f;
        Assert.Contains("cancel prompt: shown", Pull(host, rig, 300f, 0f, true));
        host.Run("release");
        // At 160 dpi a quarter inch is 40 pixels. A drag starting at x 700 misses the ball and
        // turns the camera. One starting at x 670 touches the ball and counts a stroke.
        Screen.dpi = 160f;
        host.Run("drag 700 360 700 250 5");
        Assert.Equal(0, GameScene.CurrentScore);
        Assert.True(rig.transform.eulerAngles.x > 50f);
        host.Run("frames 60", "drag 670 360 670 250 5");
        Assert.Equal(1, GameScene.CurrentScore);
    }

    [Fact]
    public void APuttSlowsByFrictionAndRestsOnlyAfterStayingSlow()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        GolfBall ball = rig.Ball;
        Putt(ball, new Vector3(3f, 0f, 0f));
        host.Run("frames 1");
        // Friction is the mean of the green's and the ball's (0.4); speed falls by 25 f^3 a second.
        Assert.Equal(3f * (1f - 0.064f * 25f / 30f), ball.RigidBody.velocity.magnitude, 3);
        // One frame at 3 units a second moves the ball 3 / 30 = 0.1 along x.
        Assert.Equal(Tee.x + 0.1f, ball.transform.position.x, 3);

        // A putt of 0.3 is not resting after 15 frames but is after 17, so resting needs the ball
        // to stay slow over several frames.
        Putt(ball, new Vector3(0.3f, 0f, 0f));
        host.Run("frames 15");
        Assert.False(ball.IsResting());
        host.Run("frames 2");
        Assert.True(ball.IsResting());
        Assert.Contains("resting: true", host.Run("show"));
    }

    [Fact]
    public void TheFlagShowsWhenTheBallRestsOffTheGreenAndHidesOnIt()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        Assert.Contains("flag: hidden", host.Run("show"));
        // Putting 4.5 along -z leaves the green for Grass, where the flag shows. Back on block
        // 2,3, a short putt stays on CutGrass and the flag hides.
        Putt(rig.Ball, new Vector3(0f, 0f, -4.5f));
        string shown = host.Run("frames 120", "show");
        Assert.Contains("on Grass", shown);
        Assert.Contains("flag: shown", shown);
        rig.Ball.MovePosition(Tee);
        rig.Ball.OverrideCurrentBlock(GameObject.Find("Block 2,3").GetComponent<TerrainBlock>());
        Putt(rig.Ball, new Vector3(0f, 0f, 1f));
        shown = host.Run("frames 60", "show");
        Assert.Contains("on CutGrass", shown);
        Assert.Contains("flag: hidden", shown);
    }

    [Fact]
    public void ASlopePullsTheBallDownhill()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        // Tilting the whole terrain by 20 degrees about z makes a ball launched at zero speed roll
        // toward -x, with no drift in z.
        GameObject.Find("Terrain").transform.eulerAngles = new Vector3(0f, 0f, 20f);
        Putt(rig.Ball, Vector3.zero);
        host.Run("frames 10");
        Vector3 v = rig.Ball.RigidBody.velocity;
        Assert.True(v.x < -0.3f && Mathf.Abs(v.z) < 0.01f);
        Assert.True(rig.Ball.transform.position.x < Tee.x);
    }

    [Fact]
    public void APuttIntoTheHoleSinksAndWinsTheHoleOnce()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        int won = 0;
        // Counts OnHoleWon calls. The count still being 1 after 20 more frames shows that the hole
        // is won only once.
        GameScene.OnHoleWon += (hole, secret) => won++;
        // A putt at 5.5 a second from x 2.5 drops into the hole and ends at (5.5, -0.3, 3.5),
        // after playing Putt and then EnterHole.
        Putt(rig.Ball, new Vector3(5.5f, 0f, 0f));
        host.Run("frames 50");
        Assert.Equal(1, won);
        Assert.True(rig.Ball.GotHole);
        Assert.Equal(new Vector3(5.5f, -0.3f, 3.5f), rig.Ball.transform.position);
        Assert.Equal(new[] { "Putt", "EnterHole" }, MasterAudio.PlayedSounds.ToArray());
        host.Run("frames 20");
        Assert.Equal(1, won);
    }

    [Fact]
    public void ABallRestingOnAnOutOfBoundsTileGoesBackAfterHalfASecond()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        float outAt = -1f;
        // Records Time.time when the event fires. The loop steps one frame at a time, for at most
        // 150 frames, until it does.
        GolfBall.OnOutOfBounds += () => outAt = Time.time;
        Putt(rig.Ball, new Vector3(-3.2f, 0f, 0f));
        for (int i = 0; i < 150 && outAt < 0f; ++i)
        {
            host.Run("frames 1");
        }
        string shown = host.Run("show");
        Assert.Contains("on OutOfBounds", shown);
        Assert.Contains("out of bounds", shown);
        // After 14 frames the ball is still away (x below 1). After 16 frames it is back on Tee,
        // about half a second at 30 frames a second, and it can aim again.
        host.Run("frames 14");
        Assert.True(rig.Ball.transform.position.x < 1f);
        host.Run("frames 2");
        Assert.Equal(Tee, rig.Ball.transform.position);
        Assert.True(rig.Ball.CanAim());
    }

    [Fact]
    public void ABallRestingInsideARegionGoesBack()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        int outs = 0;
        GolfBall.OnOutOfBounds += () => outs++;
        // Rolling along +z ends inside a region, which counts exactly one out-of-bounds and
        // returns the ball to Tee.
        Putt(rig.Ball, new Vector3(0f, 0f, 4.8f));
        host.Run("frames 150");
        Assert.Equal(1, outs);
        Assert.Equal(Tee, rig.Ball.transform.position);
    }

    [Fact]
    public void TheArcFollowsGravityAndBendsWithTheScenesWind()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        ToFairway(host, rig.Ball);
        Pull(host, rig, 60f, 0f, true);
        LineRenderer arc = rig.PredictionArc;
        Vector3 p0 = arc.GetPosition(0), p1 = arc.GetPosition(1), p2 = arc.GetPosition(2);
        // Even steps of a flight under gravity alone: the same drop between steps, no sideways drift.
        Assert.Equal(p1.x - p0.x, p2.x - p1.x, 3);
        Assert.True((p2.y - p1.y) - (p1.y - p0.y) < -0.01f);
        // Without wind, the arc's last point stays at the fairway's z of 0.5.
        Assert.Equal(0.5f, arc.GetPosition(23).z, 3);

        // The WindObject is given a ParticleSystem and a MaxHeight. One frame later it has pushed
        // both the arc's end and the impact marker past z 0.6.
        GameObject windGo = new GameObject("Wind");
        WindObject wind = windGo.AddComponent<WindObject>();
        wind.WindParticles = windGo.AddComponent<ParticleSystem>();
        wind.MaxHeight = 0.3f;
        host.Run("frames 1");
        Assert.True(arc.GetPosition(23).z > 0.6f);
        Assert.True(rig.ImpactProjector.transform.position.z > 0.6f);
    }

    [Fact]
    public void AReplayedShotIntoWaterSinksAndGoesBack()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        GolfBall ball = rig.Ball;
        // With InOnlineGame set and replay data given, the launch follows the recorded point at x
        // 4 instead of the launch velocity.
        GameScene.InOnlineGame = true;
        MatchData.ShotData shot = new MatchData.ShotData();
        shot.AddShotTimeData(new Vector3(4f, 0.075f, 3.5f), Vector3.zero);
        shot.Event = 2;
        ball.SetReplayShotData(shot);
        ball.Launch(new Vector3(2f, 0f, 0f), 0.5f, true, false, true);
        host.Run("frames 5");
        // The ball sinks a unit at a unit a second, then goes back to where it was hit from.
        Assert.True(ball.IsOutOfBounds() && ball.transform.position.y < 0f && ball.transform.position.x == 4f);
        host.Run("frames 30");
        // After 30 more frames the ball is back on Tee and no longer out of bounds.
        Assert.Equal(Tee, ball.transform.position);
        Assert.False(ball.IsOutOfBounds());
    }

    [Fact]
    public void ARetakenShotLaunchesFromItsRecordedSurface()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        Putt(rig.Ball, new Vector3(0.3f, 0f, 0f));
        host.Run("frames 30");
        MatchData.ShotData shot = new MatchData.ShotData();
        // The recorded shot starts from the fairway point. RetakeLastShot puts the ball back there
        // on Grass and leaves its rigid body non-kinematic.
        shot.MakeShot(new Vector3(2.5f, 0.075f, 0.5f), new Vector3(2f, 2f, 0f), 0.3f, false, false, 1);
        rig.Ball.SetReplayShotData(shot);
        rig.Ball.RetakeLastShot();
        Assert.Contains("on Grass", host.Run("show"));
        Assert.False(rig.Ball.RigidBody.isKinematic);
    }

    [Fact]
    public void AReplayedShotThatEndsOnTheGreenRestsOnIt()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        GameScene.InOnlineGame = true;
        MatchData.ShotData shot = new MatchData.ShotData();
        // The same recorded point without an event ends resting on the green's CutGrass. The shown
        // position rounds 0.075 to 0.08.
        shot.AddShotTimeData(new Vector3(4f, 0.075f, 3.5f), Vector3.zero);
        rig.Ball.SetReplayShotData(shot);
        rig.Ball.Launch(new Vector3(2f, 0f, 0f), 0.5f, true, false, true);
        string shown = host.Run("frames 5", "show");
        Assert.Contains("ball at: 4.00,0.08,3.50 on CutGrass", shown);
        Assert.Contains("resting: true", shown);
    }

    [Fact]
    public void AReleasedTouchAimKeepsThePowerHeldBeforeTheFingerLifts()
    {
        PlayerCamera rig;
        GameHost host = ToHole(out rig);
        // Zero end inaccuracy lets the two putts be compared exactly.
        rig.BallEndInaccuracy = 0f;
        Func<float, float> putt = lift =>
        {
            Pull(host, rig, 60f, 0f, true);
            // A touch stays down while the mouse drops by lift pixels before the release. Equal
            // speeds for a lift of 0 and a lift of 100 show that the power held before the finger
            // lifted is the power used.
            Input.SetTouches(new Touch());
            host.Run("frames 15");
            Input.SetMousePosition(Input.mousePosition - new Vector3(0f, lift, 0f));
            host.Run("frames 3", "release");
            Input.SetTouches();
            float speed = rig.Ball.RigidBody.velocity.magnitude;
            // Returns the ball to Tee and lets it settle, so the second call starts where the
            // first one did.
            rig.Ball.MovePosition(Tee);
            host.Run("frames 40");
            return speed;
        };
        Assert.Equal(putt(0f), putt(100f), 3);
    }
}
