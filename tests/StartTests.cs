using Xunit;

public class StartTests
{
    [Fact]
    public void LogoAndSplashLeadToTheCourseSelector()
    {
        GameHost host = World.Boot();
        string shown = host.Run("frames 300", "tap 640 360", "frames 200", "show");
        Assert.Contains("scene: CourseSelector", shown);
        Assert.Contains("NameText: Green Valley", shown);
        Assert.Contains("NameText: Sand Dunes", shown);
    }

    [Fact]
    public void FreePlayReachesAHoleWhereAPuttRolls()
    {
        GameHost host = World.ToFirstHole();
        string shown = host.Run("show");
        Assert.Contains("scene: Course1Hole1", shown);
        Assert.Contains("strokes: 0", shown);
    }
}
