using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void StartShowsTheMainMenu()
    {
        Program.Boot(System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".prefs"), 1);
        Assert.True(UIController.instance.GetUI<MainMenuView>().isShowing);
    }
}
