using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the start does, on a PlayerPrefs file of the test's own and a seeded Random.</summary>
public static class Play
{
    public static string prefsFile;
    // Every PlayerPrefs file the test has booted with, removed when it ends.
    public static readonly List<string> prefsFiles = new List<string>();

    public static void Boot(int seed = 1, string prefs = null)
    {
        // Statics outlive Host.Reset; a fresh program starts with no guide running, nothing locked and no winter comic.
        GameManager.isGuideState = GameManager.isLockHomePage = CameraController.isLock = ComicViewController.WinterMode = false;
        Host.Reset();
        // The game takes its first language from the machine's (LANG); the tests read its English text.
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        prefsFile = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        prefsFiles.Add(prefsFile);
        Program.Boot(prefsFile, seed);
    }

    public static bool Showing<T>() where T : UIView
    {
        T view = UIController.instance.GetUI<T>();
        return view != null && view.isShowing;
    }

    /// <summary>Runs typed commands as the start reads them; returns the last answer.</summary>
    public static string Run(params string[] lines)
    {
        string answer = null;
        foreach (string line in lines)
        {
            answer = Program.Run(line);
            Assert.DoesNotContain("cannot run", answer);
        }
        return answer;
    }

    /// <summary>The start's name for one of several objects of a name: NAME#n, the n-th a finger can touch.</summary>
    public static string Nth(GameObject go)
    {
        var touchable = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == go.name && Program.Untouchable(g) == null);
        return go.name + "#" + (touchable.ToList().FindIndex(g => ReferenceEquals(g, go)) + 1);
    }

    /// <summary>Runs body with the game's requests pointed at the stand-in server on this machine.</summary>
    public static void Online(Action body)
    {
        Server.LocalServer server = Server.LocalServer.Start();
        Environment.SetEnvironmentVariable("GAME_NET_HOST", server.Host);
        try { body(); }
        finally { Environment.SetEnvironmentVariable("GAME_NET_HOST", null); server.Stop(); }
    }

    /// <summary>A new game with the default lead, through the menu, past the day-0 guide to day 1.</summary>
    public static void NewGame(int seed = 1)
    {
        Boot(seed);
        Run("call MainMenuView.OnClickNewGame", "wait 60");
    }
}

/// <summary>The test classes' base: when a test ends, its game goes and its PlayerPrefs files are removed.</summary>
public abstract class PlayTests : IDisposable
{
    public void Dispose()
    {
        Host.Reset();
        Host.SetPlayerPrefsFile(null);
        Play.prefsFiles.ForEach(File.Delete);
        Play.prefsFiles.Clear();
    }
}
