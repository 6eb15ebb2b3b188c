/*
 * Plays the first hole on the touch screen with fresh or preset tutorial flags. After scripted
 * drags, taps and gamepad axes, it checks which tutorial text the host's show output holds and how
 * the saved flags change. Save boots a data folder and sets the three flags, and Hole then opens
 * the first hole from that same folder, so those flags decide which tutorials run. Touchscreen
 * takes InputHelper out of gamepad mode before touch play. The last two tests call TutorialUI
 * directly after Taught, where the game shows no tutorial of its own.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The first-play tutorials of PlayerCamera and TutorialUI in the first hole, and the saved flags
/// that skip them.
/// </summary>
public class TutorialTests
{
    private const string LookVert = "Drag up or down to look over the course.";
    private const string LookHoriz = "Drag left or right to look around.";
    private const string FreeLook = "Move the sticks to look around.";
    private const string LookFlag = "Find the flag: the ball must end in its hole.";
    private const string AimBall = "Touch the ball and pull back to aim.";
    private const string ShootBall = "Let go to shoot. Pull further for more power.";
    private const string RiskyShot = "Pull to the bottom edge for a risky power shot";
    private const string CancelShot = "Move your finger back to the ball to cancel the shot.";

    // The ball sits in the middle of the screen; the rig starts at pitch 45 looking at the flag.
    // Tilting down, turning about 35 degrees, then sweeping slowly back across the flag.
    private static readonly string[] LookUpAndDown = { "drag 640 150 640 400 10", "frames 40" };
    private static readonly string[] LookAround = { "drag 640 600 760 600 4", "frames 40" };
    private static readonly string[] FindTheFlag = { "drag 740 600 540 600 100", "frames 40" };

    [Fact]
    public void FirstRunTeachesLookingAimingShootingThenCancelling()
    {
        GameHost host = Hole(World.NewDataFolder());
        string shown = host.Run("frames 30", "show");
        // With a fresh folder the first look tutorial is up, and a pull from the ball before it is
        // passed leaves the stroke count at 0.
        Assert.Contains(LookVert, shown);
        // Aiming waits for the look tutorials: a pull from the ball shoots nothing.
        shown = host.Run("drag 640 360 640 290 10", "frames 30", "show");
        Assert.Contains(LookVert, shown);
        Assert.Contains("strokes: 0", shown);

        host.Run(LookUpAndDown[0], "frames 5");
        // Five frames into the look drag, the tutorial is fading with alpha between 0 and 1; ten
        // frames later its text is gone.
        float alpha = GameUI.Instance.TutorialUI.Canvas.alpha;
        Assert.True(alpha > 0f && alpha < 1f, "the look tutorial fades out, alpha " + alpha);
        Assert.DoesNotContain(LookVert, host.Run("frames 10", "show"));
        shown = host.Run("frames 30", "show");
        Assert.DoesNotContain(LookVert, shown);
        // The horizontal look tutorial comes next, then the flag one, and finding the flag brings
        // the aim tutorial.
        Assert.Contains(LookHoriz, shown);
        Assert.Contains(LookFlag, host.Run(LookAround[0], LookAround[1], "show"));
        shown = host.Run(FindTheFlag[0], FindTheFlag[1], "show");
        Assert.Contains(AimBall, shown);
        Assert.DoesNotContain(LookFlag, shown);

        // Held for over a second, the aim tutorial gives way to the shoot one, which the shot ends.
        shown = host.Run("drag 640 360 640 290 40", "show");
        Assert.Contains(ShootBall, shown);
        Assert.Contains("strokes: 1", shown);
        // When the shot ends the tutorial UI goes inactive and the aim flag is saved, while the
        // cancel tutorial is still pending.
        shown = host.Run("frames 100", "show");
        Assert.DoesNotContain(ShootBall, shown);
        Assert.False(GameUI.Instance.TutorialUI.gameObject.activeSelf);
        Assert.True(GameData.ShownAimTutorial);
        Assert.False(GameData.PassedCancelTutorial);

        // The next aim brings the cancel tutorial beside it; the shot passes it.
        host.Run("drag 640 360 640 290 10");
        // The cancel tip uses the secondary UI. Twenty frames on, its text is gone from the
        // output; 40 more close the UI, pass the flag and leave the risky tutorial unseen.
        Assert.True(GameUI.Instance.SecondaryTutorialUI.gameObject.activeSelf);
        Assert.Equal(CancelShot, GameUI.Instance.SecondaryTutorialUI.Text.text);
        Assert.DoesNotContain(CancelShot, host.Run("frames 20", "show"));
        host.Run("frames 40");
        Assert.False(GameUI.Instance.SecondaryTutorialUI.gameObject.activeSelf);
        Assert.True(GameData.PassedCancelTutorial);
        Assert.False(GameData.ShownRiskyTutorial);
    }

    [Fact]
    public void LookUpAndDownTurnsOnlyThePitchAndNeedsMoreThan20Degrees()
    {
        GameHost host = Hole(World.NewDataFolder());
        PlayerCamera rig = Object.FindObjectOfType<PlayerCamera>();
        host.Run("frames 30", "drag 300 600 900 600 10", "frames 40");
        // A sideways drag turns the rig to yaw 90 but does not pass the look tutorial.
        Assert.Equal(90f, rig.transform.eulerAngles.y, 2);
        Assert.Contains(LookVert, host.Run("show"));

        host.Run("drag 400 300 400 400 10", "frames 40");
        // From the starting pitch of 45, a pitch of 25 to 35 is a change of at most 20 degrees,
        // which is not enough; the next drag pushes it past.
        Assert.InRange(rig.transform.eulerAngles.x, 25f, 35f);
        Assert.Contains(LookVert, host.Run("show"));
        host.Run("drag 400 300 400 380 10", "frames 40");
        string shown = host.Run("show");
        Assert.DoesNotContain(LookVert, shown);
        Assert.Contains(LookHoriz, shown);
    }

    [Fact]
    public void AShotBeforeTheAimTutorialClosesSkipsTheShootTutorial()
    {
        GameHost host = Hole(World.NewDataFolder());
        host.Run("frames 30");
        host.Run(LookUpAndDown);
        host.Run(LookAround);
        host.Run(FindTheFlag);
        // With the look tutorials passed, a quick pull shoots before the shoot step shows. Neither
        // aim nor shoot text remains, yet the aim flag is still saved.
        string shown = host.Run("drag 640 360 640 290 10", "frames 60", "show");
        Assert.Contains("strokes: 1", shown);
        Assert.DoesNotContain(AimBall, shown);
        Assert.DoesNotContain(ShootBall, shown);
        Assert.True(GameData.ShownAimTutorial);
    }

    [Fact]
    public void AfterTheAimTutorialTheRiskyShotTutorialComesBeforeTheCancelOne()
    {
        string folder = World.NewDataFolder();
        // Aim shown, risky and cancel not: the risky tutorial appears at once, and the look
        // tutorials are skipped.
        Save(folder, true, false, false);
        GameHost host = Hole(folder);
        string shown = host.Run("frames 30", "show");
        Assert.Contains(RiskyShot, shown);
        Assert.DoesNotContain(LookVert, shown);

        // Aiming shows no cancel tutorial before the risky one is passed. On a fairway block a
        // full pull passes it; the pull ends past the bottom edge, so nothing is launched.
        host.Run("tap 640 360");
        Assert.False(GameUI.Instance.SecondaryTutorialUI.gameObject.activeSelf);
        GolfBall ball = Object.FindObjectOfType<GolfBall>();
        TerrainBlock green = ball.CurrentBlock;
        // The ball is made to report block 0,0; green keeps the original block so it can be
        // restored.
        ball.OverrideCurrentBlock(GameObject.Find("Block 0,0").GetComponent<TerrainBlock>());
        shown = host.Run("drag 640 360 640 10 14", "frames 40", "show");
        Assert.True(GameData.ShownRiskyTutorial);
        Assert.DoesNotContain(RiskyShot, shown);
        Assert.Contains("strokes: 0", shown);

        // Back on the green, the next aim shows the cancel tip, and 60 frames pass it.
        ball.OverrideCurrentBlock(green);
        host.Run("drag 640 360 640 290 10");
        Assert.Equal(CancelShot, GameUI.Instance.SecondaryTutorialUI.Text.text);
        host.Run("frames 60");
        Assert.True(GameData.PassedCancelTutorial);
    }

    [Fact]
    public void APuttOnALaterRunLeavesTheRiskyTutorialShowing()
    {
        string folder = World.NewDataFolder();
        // Aim and cancel are passed but risky is not; a putt leaves the risky tutorial showing and
        // its flag unset.
        Save(folder, true, false, true);
        GameHost host = Hole(folder);
        string shown = host.Run("frames 30", "drag 640 360 640 290 10", "frames 60", "show");
        Assert.Contains("strokes: 1", shown);
        Assert.Contains(RiskyShot, shown);
        Assert.False(GameData.ShownRiskyTutorial);
    }

    [Fact]
    public void SavedFlagsSkipEveryTutorialAndAimingWorksAtOnce()
    {
        string folder = World.NewDataFolder();
        // With all three flags set, no tutorial UI appears and the first pull shoots.
        Save(folder, true, true, true);
        GameHost host = Hole(folder);
        host.Run("frames 60");
        Assert.False(GameUI.Instance.TutorialUI.gameObject.activeSelf);
        string shown = host.Run("drag 640 360 640 290 10", "show");
        Assert.Contains("strokes: 1", shown);
        Assert.False(GameUI.Instance.TutorialUI.gameObject.activeSelf);
        Assert.False(GameUI.Instance.SecondaryTutorialUI.gameObject.activeSelf);
    }

    [Fact]
    public void AGamepadGetsTheFreeLookTutorialInsteadOfTheLookOnes()
    {
        Touchscreen();
        GameHost host = World.ToHoleSelector();
        try
        {
            // The stick is held while the hole starts.
            host.Run("tap 640 360", "axis Horizontal 1");
            // Frames run one at a time until PlayerCamera exists, so the axis is still held when
            // the hole starts.
            while (Object.FindObjectOfType<PlayerCamera>() == null)
            {
                host.Run("frames 1");
            }
            // Releasing the stick and waiting 120 frames shows the free-look tip instead of the
            // vertical look one.
            string shown = host.Run("frames 1", "axis Horizontal 0", "frames 120", "show");
            Assert.Contains(FreeLook, shown);
            Assert.DoesNotContain(LookVert, shown);

            // Moving the stick for 30 frames passes free look and brings the flag tutorial.
            shown = host.Run("axis Horizontal 1", "frames 30", "axis Horizontal 0", "frames 40", "show");
            Assert.Contains(LookFlag, shown);
        }
        finally
        {
            // Touch mode is restored here even if an assertion fails, so later tests start in it.
            Touchscreen();
        }
    }

    [Fact]
    public void ATutorialBoxSitsHalfItsHeightAboveItsAuthoredPlace()
    {
        GameHost host = Taught();
        TutorialUI ui = GameUI.Instance.TutorialUI;
        ui.Box.localPosition = new Vector3(0f, -200f, 0f);
        TutorialData data = Tutorial(TutorialData.TutorialType.AimBall);
        ui.ShowTutorial(data);
        host.Run("frames 1");
        // The box authored at y -200 moves up by half its height, scaled by the tutorial's
        // PositionScaleY, after one frame. Abs covers a negative sizeDelta.
        Assert.Equal(-200f + Mathf.Abs(ui.Box.sizeDelta.y) * 0.5f * data.PositionScaleY, ui.Box.localPosition.y, 3);
        Assert.Equal(1f, ui.Canvas.alpha);
    }

    [Fact]
    public void ATutorialShownWhileTheLastOneFadesStaysAndTheOldCallbackNeverRuns()
    {
        GameHost host = Taught();
        TutorialUI ui = GameUI.Instance.TutorialUI;
        bool calledBack = false;
        ui.ShowTutorial(Tutorial(TutorialData.TutorialType.AimBall));
        host.Run("frames 2");
        // CompleteTutorial starts the fade with a callback. Showing another tutorial five frames
        // later keeps the UI active at full alpha, and even 60 frames on that callback has not
        // run.
        ui.CompleteTutorial(() => calledBack = true);
        host.Run("frames 5");
        ui.ShowTutorial(Tutorial(TutorialData.TutorialType.ShootBall));
        host.Run("frames 60");
        Assert.True(ui.gameObject.activeSelf);
        Assert.Equal(1f, ui.Canvas.alpha);
        Assert.False(calledBack);
    }

    // The first hole, played on the touch screen.
    private static GameHost Hole(string folder)
    {
        Touchscreen();
        return World.ToFirstHole(folder);
    }

    // The first hole with every tutorial already passed, so the game shows none itself.
    private static GameHost Taught()
    {
        string folder = World.NewDataFolder();
        Save(folder, true, true, true);
        return Hole(folder);
    }

    private static TutorialData Tutorial(TutorialData.TutorialType type)
    {
        return GameScene.Instance.GameData.GetTutorial(type);
    }

    // A touch switches InputHelper back from the gamepad.
    private static void Touchscreen()
    {
        // One touch is fed so that InputHelper leaves gamepad mode, then the touches are cleared
        // so that no stray touch reaches the game.
        Input.SetTouches(new Touch());
        Assert.False(InputHelper.IsUsingGamepad);
        Input.SetTouches();
    }

    private static void Save(string folder, bool shownAim, bool shownRisky, bool passedCancel)
    {
        World.Boot(folder);
        GameData.ShownAimTutorial = shownAim;
        GameData.ShownRiskyTutorial = shownRisky;
        GameData.PassedCancelTutorial = passedCancel;
    }
}
