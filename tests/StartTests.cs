/*
 * Two end-to-end smoke tests: booting through the logo and splash to the course selector, and
 * entering the first hole with the tutorial flags already saved, so that a drag from the ball
 * shoots at once.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void LogoAndSplashLeadToTheCourseSelector()
    {
        GameHost host = World.Boot();
        // The tap at the screen center moves past the splash; 200 more frames reach the selector.
        string shown = host.Run("frames 300", "tap 640 360", "frames 200", "show");
        Assert.Contains("scene: CourseSelector", shown);
        Assert.Contains("NameText: Green Valley", shown);
        Assert.Contains("NameText: Sand Dunes", shown);
    }

    [Fact]
    public void FreePlayReachesAHoleWhereAPuttRolls()
    {
        // A player who has seen the tutorials aims at once.
        string folder = World.NewDataFolder();
        // Booting on the folder first lets the flags be set, and ToFirstHole keeps them because it
        // uses the same folder.
        World.Boot(folder);
        GameData.ShownAimTutorial = GameData.ShownRiskyTutorial = GameData.PassedCancelTutorial = true;

        GameHost host = World.ToFirstHole(folder);
        string shown = host.Run("show");
        Assert.Contains("scene: Course1Hole1", shown);
        Assert.Contains("strokes: 0", shown);

        // An upward drag over 10 frames from the ball at the screen center counts as a stroke, and
        // two frames later the ball is still moving.
        shown = host.Run("drag 640 360 640 250 10", "frames 2", "show");
        Assert.Contains("strokes: 1", shown);
        Assert.Contains("resting: false", shown);
    }
}
