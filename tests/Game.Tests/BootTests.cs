using Xunit;

public class BootTests
{
    [Fact]
    public void StartShowsTheMainMenu()
    {
        Play.Boot();
        Assert.True(UIController.instance.GetUI<MainMenuView>().isShowing);
        Assert.Contains("no live object", Program.Run("call NoSuchView.Open"));
    }
}
