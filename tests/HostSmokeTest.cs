using Xunit;

public class HostSmokeTest
{
    [Fact]
    public void BootReachesTheTitleScreen()
    {
        string output = HostRun.Run(HostRun.NewSave(), "screen");
        Assert.Contains("director: TitleScreenDirector", HostRun.LastScreen(output));
    }
}
