/*
 * Boots the game and checks that the main menu view is showing.
 */
using Xunit;

public class BootTests : PlayTests
{
    [Fact]
    public void StartShowsTheMainMenu()
    {
        Play.Boot();
        Assert.True(UIController.instance.GetUI<MainMenuView>().isShowing);
    }
}
