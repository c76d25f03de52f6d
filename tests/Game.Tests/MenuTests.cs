/*
 * End-to-end xUnit tests that boot the game through Play, drive it with typed commands (call,
 * wait, tap, drag, slide, key, screen), then check the game state, the views and PlayerPrefs.
 * Shared helpers build a guided new game at day 1 and advance one hour. Tests that need a restart
 * call Host.Quit and boot again on the same Play.prefsFile, so the saved prefs carry over. The
 * tests share static singletons, so they rely on the base class tearing each game down and on test
 * parallelization being turned off.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main menu (new game, continue, settings), quitting to it, play time, the tutorial and the scene's taps.</summary>
public class MenuTests : PlayTests
{
    /// <summary>
    /// The getter reads the singleton on every access, so after a reboot it returns the new
    /// GameManager and not one captured earlier.
    /// </summary>
    static GameManager Game { get { return GameManager.instance; } }

    static T View<T>() where T : UIView { return UIController.instance.GetUI<T>(); }


    /// <summary>A new game to day 1 by a player who finished the tutorial before (past the morning line).</summary>
    static void GuidedGame(string lead = null)
    {
        Play.Boot();
        // Writing Game_Guide before the new game stands for a tutorial finished earlier; tests
        // that skip this key get the day-0 guide and the tutorial steps instead.
        PlayerPrefs.SetString("Game_Guide", "true");
        // The lead is appended as the command's argument, so "3" runs "call
        // MainMenuView.OnClickLead 3"; null keeps the default lead, which is id 1.
        if (lead != null) Play.Run("call MainMenuView.OnClickLead " + lead);
        // The 60 s wait covers the way into day 1, and the confirm closes the character's morning
        // line.
        Play.Run("call MainMenuView.OnClickNewGame", "wait 60", "call CharaDialogView.OnClickConfirm", "wait 3");
    }

    /// <summary>
    /// One hour is a start plus 20 s of waiting; the continue test relies on this adding exactly 1
    /// to currentHour.
    /// </summary>
    static void Hour() { Play.Run("call HomePageView.OnClickStartGame", "wait 20"); }

    [Fact]
    public void NewGameStartsWithTheChosenLeadAndItsOwnItems()
    {
        // Lead 3 starts with 6 of item 101 and no item 301, while the default lead gets 10 and
        // item 301, so each lead has its own items.
        GuidedGame("3");
        Assert.Equal(3, Game.user.LeadCha.id);
        Assert.Equal("Carl‧Moss", Game.user.LeadCha.chaData.baseFullName);
        Assert.Equal(6, Game.user.inventory.getItemCountById(101));
        Assert.False(Game.user.inventory.hasItem(301));

        // GuidedGame boots again on a fresh prefs file, so this game does not inherit anything
        // from the first one.
        GuidedGame();
        Assert.Equal(1, Game.user.LeadCha.id);
        Assert.Equal(10, Game.user.inventory.getItemCountById(101));
        Assert.True(Game.user.inventory.hasItem(301));
    }

    [Fact]
    public void LeadNotOwnedOffersItsPurchaseAndStaysLocked()
    {
        Play.Boot();
        // Precondition: in a fresh boot, purchase item 2 (lead 2's unlock) is not owned.
        Assert.False(GameDataManager.instance.purchaseItemDic[2].isOwned);
        // The unowned lead is tapped inside Online so its purchase request has a server; the price
        // must appear in the dialog.
        Play.Online(() =>
        {
            Play.Run("call MainMenuView.OnClickLead 2", "wait 3");
            Assert.Contains("1.99 USD", View<PublicDialogView>().messageLabel.text);
            Play.Run("call PublicDialogView.OnClickConfirm", "wait 5");
        });
        // After the confirm, the menu still names the default lead and a new game uses lead 1, so
        // the lead stays locked.
        Assert.True(Play.Showing<MainMenuView>());
        Assert.Equal("Ann‧Lee", View<MainMenuView>().leadNameLabel.text);
        Play.Run("call MainMenuView.OnClickNewGame", "wait 60");
        Assert.Equal(1, Game.user.LeadCha.id);
    }

    [Fact]
    public void ContinueAfterARestartGoesOnFromTheSavedHour()
    {
        GuidedGame();
        Hour();
        Hour();
        // The User_s snapshot is taken before the quit so the restored user can be compared field
        // by field.
        User_s saved = new User_s(Game.user);
        int hour = Game.currentHour;
        Host.Quit();

        // Booting on the same prefs file is what lets the menu find the save and show Continue
        // with its day.
        Play.Boot(1, Play.prefsFile);
        Assert.True(View<MainMenuView>().mainMenuButtons.UIW_continueButton.gameObject.activeSelf);
        Assert.Equal("Day 1", View<MainMenuView>().continueDayLabel.text);
        Play.Run("call MainMenuView.OnClickContinue", "wait 10");
        Assert.True(Play.Showing<HomePageView>());
        Assert.Equal(hour, Game.currentHour);
        User_s now = new User_s(Game.user);
        Assert.Equal(saved.chas, now.chas);
        Assert.Equal(saved.deskList, now.deskList);
        Assert.Equal(saved.inventory, now.inventory);
        Assert.Equal(saved.degree, now.degree);            // the day's weather is not applied again
        // Desk 201 is still shabby after loading, so desk state comes from the save.
        Assert.True(CollisionModeManager.instance.GetDeskById(201).isShabby);
        // The continued game keeps running: one more hour moves the clock from the saved hour to
        // hour + 1.
        Hour();
        Assert.Equal(hour + 1, Game.currentHour);
    }

    [Fact]
    public void ContinueIsHiddenWithoutASave()
    {
        Play.Boot();
        Assert.False(View<MainMenuView>().mainMenuButtons.UIW_continueButton.gameObject.activeSelf);
        // Calling the hidden button directly must still create no user and leave the menu up.
        Play.Run("call MainMenuView.OnClickContinue", "wait 5");
        Assert.True(Play.Showing<MainMenuView>());
        Assert.Null(Game.user);
    }

    [Fact]
    public void QuitToMenuIsRefusedWhileAnHourRunsThenClearsTheGame()
    {
        GuidedGame();
        // Set is pressed one second into a running hour, so only a hint shows and no dialog opens.
        Play.Run("call HomePageView.OnClickStartGame", "wait 1", "call HomePageView.OnClickSet", "wait 1");
        Assert.Contains("hint: Wait until the hour ends.", Play.Run("screen"));
        Assert.False(Play.Showing<PublicDialogView>());
        // The 20 s wait lets the hour finish, and only then does Set ask about returning to the
        // menu.
        Play.Run("wait 20", "call HomePageView.OnClickSet", "wait 1");
        Assert.StartsWith("Back to the main menu?", View<PublicDialogView>().messageLabel.text);
        Play.Run("call PublicDialogView.OnClickConfirm", "wait 3");
        Assert.True(Play.Showing<MainMenuView>() && !Play.Showing<HomePageView>());
        // Returning to the menu removes the scene's character NO_001, while the save keeps the
        // Continue label at day 1.
        Assert.Null(Host.Find("NO_001"));
        Assert.Equal("Day 1", View<MainMenuView>().continueDayLabel.text);
        // A second new game in the same run starts as the first did.
        Play.Run("call MainMenuView.OnClickNewGame", "wait 60");
        Assert.True(Play.Showing<HomePageView>());
    }

    [Fact]
    public void PausingBanksThePlayTimeButNotOnTheMenu()
    {
        Play.Boot();
        // Resuming while on the menu must not start a play-time record.
        Host.Pause(false);
        Assert.False(PlayerPrefs.HasKey("TimeNode"));

        GuidedGame();
        // Resuming inside a game writes TimeNode; the test then back-dates it by 90 s.
        Host.Pause(false);
        // 90 s of play (real time) since the game came back.
        PlayerPrefs.SetString("TimeNode", DateTime.UtcNow.AddSeconds(-90).ToString());
        Host.Pause(true);
        Host.Quit();                                        // a quit right after the pause banks the span no more
        // The banked GameTime should be about 90 s, and the range 89 to 95 allows for the time the
        // test itself takes.
        Assert.InRange(int.Parse(PlayerPrefs.GetString("GameTime")), 89, 95);
    }

    [Fact]
    public void SettingsSwitchTheLanguageAndKeepItForTheNextStart()
    {
        GuidedGame();
        // Quit to the menu, open settings and step once to the next language, which from English
        // is Simplified Chinese.
        Play.Run("call HomePageView.OnClickSet", "wait 1", "call PublicDialogView.OnClickConfirm", "wait 3",
            "call MainMenuView.OnClickGameSettings", "wait 1", "call GameSettingsView.OnSelectNextLanguage", "wait 1");
        GameSettingsView settings = View<MainMenuView>().gameSettingsView;
        // The label, the continue day and Common.L lookups all switch at once.
        Assert.Equal("简体中文", settings.UIL_Language.text);
        Assert.Equal("第1天", View<MainMenuView>().continueDayLabel.text);
        Assert.Equal("主菜单", Common.L("HomePageView_3"));

        // Two steps back from Simplified Chinese reach NONE, shown as "未選擇", while
        // GameManager.language falls back to en.
        Play.Run("call GameSettingsView.OnSelectPreviousLanguage", "call GameSettingsView.OnSelectPreviousLanguage");
        Assert.Equal(TranslationManager.LanguageType.NONE, TranslationManager.instance.currentLanguageType);
        Assert.Equal("未選擇", settings.UIL_Language.text);
        Assert.Equal(LanguageType.en, GameManager.language);
        // One more step back from NONE selects zhtw.
        Play.Run("call GameSettingsView.OnSelectPreviousLanguage");
        Assert.Equal(LanguageType.zhtw, GameManager.language);

        // The choice of lead survives the tables' reload.
        Play.Run("call MainMenuView.OnClickLead 3");
        Assert.Equal("Carl‧Moss", View<MainMenuView>().leadNameLabel.text);

        // After a quit and a boot on the same prefs, zhtw is still the language and its strings
        // are loaded.
        Host.Quit();
        Play.Boot(1, Play.prefsFile);
        Assert.Equal(LanguageType.zhtw, GameManager.language);
        Assert.Equal("主選單", Common.L("HomePageView_3"));
    }

    [Fact]
    public void SettingsCycleTheTemperatureUnitAndSlidersSetTheVolumes()
    {
        Play.Boot();
        Play.Run("call MainMenuView.OnClickGameSettings", "wait 1");
        GameSettingsView settings = View<MainMenuView>().gameSettingsView;
        // A fresh boot shows °C.
        Assert.Equal("°C", settings.UIL_tempertureUnit.text);
        // Two steps forward and one back make one net step from °C, which lands on °F.
        Play.Run("call GameSettingsView.OnSelectNextTempertureUnit", "call GameSettingsView.OnSelectNextTempertureUnit",
            "call GameSettingsView.OnSelectPreviousTempertureUnit");
        Assert.Equal("°F", settings.UIL_tempertureUnit.text);

        // Volumes are read in the order SFX, ENV, BGM.
        Func<float[]> volumes = () => new[] { AudioManager.ChannelID.SFX, AudioManager.ChannelID.ENV, AudioManager.ChannelID.BGM }
            .Select(id => AudioManager.instance.GetChannel(id).volume).ToArray();
        Play.Run("slide UIS_soundEffectSlider 0.3", "slide UIS_musicEffectSlider 0.8");
        // The sound slider sets both SFX and ENV, and the music slider sets BGM.
        Assert.Equal(new[] { 0.3f, 0.3f, 0.8f }, volumes());
        // Not from a slider: ignored.
        Play.Run("call GameSettingsView.OnUpdateSoundVolume 0.1", "call GameSettingsView.OnUpdateMusicVolume");
        Assert.Equal(new[] { 0.3f, 0.3f, 0.8f }, volumes());

        // Closed with back and opened again before its fade-out ends, the page shows.
        Play.Run("key Escape", "wait 0.02", "call MainMenuView.OnClickGameSettings", "wait 1");
        // An alpha of 1 means the page is fully shown and not left mid-fade.
        Assert.Equal(1f, settings.UIW_container.alpha);
    }

    /// <summary>
    /// Ok is the confirm command that advances the character dialog one line at a time.
    /// </summary>
    const string Ok = "call CharaDialogView.OnClickConfirm";

    /// <summary>
    /// Said returns null when the dialog is hidden, so Says(null, …) asserts that the dialog has
    /// closed.
    /// </summary>
    static string Said() { CharaDialogView v = View<CharaDialogView>(); return v.isShowing ? v.messageLabel.text : null; }

    static void Says(string line, params string[] actions)
    {
        // Each action is followed by a 1 s wait, and only the line shown after the last action is
        // checked.
        foreach (string action in actions) Play.Run(action, "wait 1");
        Assert.Equal(line, Said());
    }

    [Fact]
    public void DayZeroGuideRunsByItselfAndIsSkippableOnlyAfterOneFullRun()
    {
        Play.Boot();
        // On a first-ever run, Skip does nothing: it is hidden and eight seconds later the day is
        // still 0.
        Play.Run("call MainMenuView.OnClickNewGame", "wait 2", "call MainUI.OnClickSkip", "wait 8");
        Assert.False(MainUI.instance.skip.activeSelf);
        Assert.Equal(0, Game.currentDay);
        // Left alone, the guide reaches day 1 within 50 s and writes FristGuideDrama.
        Play.Run("wait 50");
        Assert.Equal(1, Game.currentDay);
        Assert.True(PlayerPrefs.HasKey("FristGuideDrama"));

        Host.Quit();
        // On the same prefs the FristGuideDrama key is present, so Skip shows and jumps straight
        // to day 1.
        Play.Boot(1, Play.prefsFile);
        Play.Run("call MainMenuView.OnClickNewGame", "wait 2");
        Assert.True(MainUI.instance.skip.activeSelf);
        Play.Run("call MainUI.OnClickSkip", "wait 8");
        Assert.Equal(1, Game.currentDay);
    }

    [Fact]
    public void TutorialStepsThatNeedTheRealActionIgnoreNextUntilTheFeedGuideEndsIt()
    {
        // Play.NewGame sets no Game_Guide key, so the tutorial runs.
        Play.NewGame();
        GuideWidget guide = MainUI.instance.guide;
        Says("Tap Lee first.", Ok);
        // The step wants the head tapped: Next and a tap on the character in the scene do nothing.
        Says(null, Ok, "call GuideWidget.OnClickNext", "tap NO_001");
        Says("Tap the workbench.", "call StateWidget.OnClickHead");
        // Only the desk the step points at takes a tap.
        Says(null, Ok, "tap SO_212");
        // The tap on SO_212 opens no desk view because the step points at SO_201.
        Assert.False(Play.Showing<DeskCreateView>());
        Says("Press repair.", "tap SO_201");
        Says("It takes two hours.", Ok, "call DeskCreateView.OnClickRepair");
        Says("Press start when ready.", Ok);
        Says(null, Ok, "call GuideWidget.OnClickNext");
        // Next on the final line does not start the hour: the clock stays at 8 and guide state
        // stays on.
        Assert.Equal(8, Game.currentHour);
        Assert.True(GameManager.isGuideState);

        // The repair runs two hours; at 9:00 the feeding guide begins.
        Play.Run("call HomePageView.OnClickStartGame", "wait 30");
        Assert.Equal(GuideWidget.GuideType.Guide_Feed, guide.currentType);
        Says("Open the icebox.", Ok, "call GuideWidget.OnClickNext");
        Says("Drag the soup to Lee.", Ok, "tap SO_506");
        Play.Run(Ok, "wait 1");
        DeskInventoryWidget shelf = View<HomePageView>().deskInventoryWidget;
        Assert.Contains("is greyed", Play.Run("drag ItemWidget(Clone)#2 NO_001"));     // the other cells are off
        // Nth names the highlighted cell for item 119 and the lead's state widget as NAME#n, so
        // the drag hits those exact objects.
        Play.Run("drag " + Play.Nth(shelf.choose.GetGuideObj(119)) + " " + Play.Nth(Game.user.LeadCha.stateWidget.gameObject));
        Says("Well done.", "wait 0");
        Says("Medicine is kept in this box.", Ok, "call GuideWidget.OnClickNext");
        Says("It is getting cold.", Ok);
        Says("Open the woodpile.", Ok, "call GuideWidget.OnClickNext");
        Says("Drag wood onto the stove.", Ok, "tap SO_508");
        Play.Run(Ok, "wait 1");
        // The wood drag uses the objects directly: the first shelf cell onto stove desk 501.
        Host.Drag(shelf.choose.GetFrist(), CollisionModeManager.instance.GetDeskById(501).gameObject);
        Says("Now it is warm.", "wait 0");
        Says("Ask me for help here.", Ok);
        Says("Keep everyone fed and warm.", Ok, "call GuideWidget.OnClickNext");
        Says("Press start.", Ok);
        // The guide only counts as complete once the hour is actually started, which also clears
        // guide state and sets isRun.
        Assert.False(GameReach.instance.isCompleteGuide());
        Play.Run(Ok, "wait 1", "call HomePageView.OnClickStartGame", "wait 1");
        Assert.True(GameReach.instance.isCompleteGuide());
        Assert.False(GameManager.isGuideState);
        Assert.True(Game.isRun);
    }

    [Fact]
    public void TapsSelectCharactersOpenDesksAndPlayTheSceneReactions()
    {
        GuidedGame();
        // Tapping the lead selects them, and tapping again clears the selection.
        Play.Run("tap NO_001", "wait 1");
        Assert.Same(Game.user.LeadCha, Game.chooseCha);
        Play.Run("tap NO_001", "wait 1");
        Assert.Null(Game.chooseCha);
        // A desk tapped with nobody chosen only gives a hint; with the lead chosen it opens
        // DeskCreateView.
        Assert.Contains("hint: Choose someone first.", Play.Run("tap SO_212", "wait 1", "screen"));
        Play.Run("tap NO_001", "wait 1", "tap SO_212", "wait 1");
        Assert.True(Play.Showing<DeskCreateView>());
        Play.Run("call DeskCreateView.OnClickReturen", "wait 1");

        Play.Run("tap SF_Tree_1");
        Assert.True(SceneEffectMangager.instance.treeList[0].animation["beiji"].enabled);
        // An animal walking by (one may come as an hour starts).
        AnimalController cat = AnimalManager.instance.CreateAnimal(AnimalManager.AnimalType.cat);
        Host.Tap(cat.gameObject);
        Assert.True(cat.animation["beiji"].enabled);
        // A companion who has died (Ben) has a grave.
        Game.user.teams.Add(2);
        // RefreshGrave is called after changing teams so that the grave for companion 2 exists
        // before it is tapped.
        SceneEffectMangager.instance.RefreshGrave();
        Assert.Contains("hint: Ben rests here.", Play.Run("tap SF_Grave_1", "wait 1", "screen"));
        Play.Run("tap SF_AvpHelp", "wait 1");
        Assert.True(Play.Showing<AvpHelpView>());
        Play.Run("call AvpHelpView.OnClickClose", "wait 1");
        Assert.True(Play.Showing<HomePageView>());
    }

    [Fact]
    public void TapsAreIgnoredWhileTheCameraOrTheHomePageIsLocked()
    {
        GuidedGame();
        // The quit dialog locks the camera until it is answered.
        Play.Run("call HomePageView.OnClickSet", "wait 1", "tap NO_001", "wait 1");
        Assert.Null(Game.chooseCha);
        // Answered, it frees the camera for the very next tap, as the diary does when it closes.
        Play.Run("call PublicDialogView.OnClickCancel", "wait 1", "tap NO_001", "wait 1");
        Assert.NotNull(Game.chooseCha);
        // The tap after the diary closes is taken and deselects the lead chosen above, so
        // chooseCha is null.
        Play.Run("call HomePageView.OnClick_NotebookButton", "wait 1", "call NoteView.CloseBtnClick", "wait 1", "tap NO_001", "wait 1");
        Assert.Null(Game.chooseCha);
        // While isLockHomePage is set, the tap is ignored; once it is cleared, the same tap
        // selects the lead.
        GameManager.isLockHomePage = true;
        Play.Run("tap NO_001", "wait 1");
        Assert.Null(Game.chooseCha);
        GameManager.isLockHomePage = false;
        Play.Run("tap NO_001", "wait 1");
        Assert.NotNull(Game.chooseCha);
    }

    [Fact]
    public void ATouchThatMovesPansThePinchZoomsAndTheZoomDecidesWhichDesksTakeTaps()
    {
        GuidedGame();
        CameraController cam = CameraController.instance;
        float x = cam.movePos.x, distance = cam.currentDistance;
        // Dragging a touch to the right lowers movePos.x.
        Host.TouchMove(new Vector2(300, 300), new Vector2(500, 300));
        Assert.True(cam.movePos.x < x);
        // Pinch(100, 400) raises currentDistance; the loop pinches the other way until the
        // distance falls below 20.
        Host.Pinch(100, 400);
        Assert.True(cam.currentDistance > distance);
        while (cam.currentDistance >= 20) Host.Pinch(400, 100);
        // Zoomed out, the indoor bench ignores a tap; the outdoor one still answers.
        Assert.DoesNotContain("hint", Play.Run("tap SO_212", "wait 1", "screen"));
        // SO_214 still answers, and its hint shows because nobody is chosen.
        Assert.Contains("hint: Choose someone first.", Play.Run("tap SO_214", "wait 1", "screen"));
    }
}
