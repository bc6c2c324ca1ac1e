using Xunit;

public class StartTests
{
    [Fact]
    public void FirstRunShowsTheTutorialsFirstBoard()
    {
        string screen = Host.Start(Host.Boot(), "show");
        Assert.Contains("tutorial step 1 of 4", screen);
        Assert.Contains("slot 1: T1_1", screen);
    }
}
