using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Death, the notebook and diary, going back in time, the ending, tickets, the gift and achievements.</summary>
public class NotebookTests : PlayTests
{
    /// <summary>
    /// A Google Play shaped receipt for the test purchase hook; the online check refuses it with
    /// "Check failed.".
    /// </summary>
    const string Receipt = "{\"Store\":\"GooglePlay\",\"Payload\":\"receipt\"}";

    /// <summary>A new game for a player who has done the guide once, played through the game's own nights to the day.</summary>
    static void NewGameAt(int day)
    {
        Play.Boot();
        GameReach.instance.CompleteGameGuide();
        Play.Run("call MainMenuView.OnClickNewGame", "wait 60", "call CharaDialogView.OnClickConfirm");
        // Each pass ends one day at dayEndHour. NewGameAt(3) ends days 1 and 2, and NewGameAt(1)
        // ends none.
        for (int d = 1; d < day; d++)
        {
            GameManager.instance.user.currentHour = GameManager.dayEndHour;
            GameManager.instance.EndDay();
            Play.Run("wait 10", "call CharaDialogView.OnClickConfirm");
        }
    }

    /// <summary>
    /// The finally restores Console.Out even if the body throws, so later tests never write into a
    /// dropped StringWriter.
    /// </summary>
    static string Log(Action body)
    {
        TextWriter was = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { body(); }
        finally { Console.SetOut(was); }
        return log.ToString();
    }

    static string DialogText(string label)
    {
        // Returns null when no line starts with "label:". The value is read only up to any further
        // colon on the line.
        return Play.Run("screen").Split('\n').FirstOrDefault(l => l.Trim().StartsWith(label + ":"))?.Split(':')[1].Trim();
    }

    static void KillLead()
    {
        // The loss is far beyond any hp the lead can have, so one call always kills.
        GameManager.instance.user.LeadCha.changeLivePar(Fairy.LivePara.hp, -100000);
        Play.Run("wait 10");
    }

    static void OpenDiaryAt(int day)
    {
        Play.Run("call HomePageView.OnClick_NotebookButton", "wait 1");
        NoteDaysPan pan = UnityEngine.Object.FindObjectOfType<NoteDaysPan>();
        // First throws if no label reads "Day N", so the day must already be in the diary.
        Play.Run("tap " + Play.Nth(pan.GetComponentsInChildren<UILabel>().First(l => l.text == "Day " + day).gameObject));
    }

    [Fact]
    public void LeadDeathOnDayOneWipesTheSaveAndLeadsToTheMenu()
    {
        Play.NewGame();
        string log = Log(KillLead);

        NoteBookView notebook = UIController.instance.GetUI<NoteBookView>();
        Assert.True(notebook.isShowing && notebook.mode == NoteBookView.NoteBookMode.LeadingDeath);
        Assert.StartsWith("refused", Play.Run("call NoteBookDieWidget.OnClickBack"));
        Assert.Contains("gameFail\tno network", log);
        // Dying on day one leaves no day snapshot and no "LastHour" snapshot behind.
        Assert.False(PlayerPrefs.HasKey("LastHour") || PlayerPrefs.HasKey("Day_1"));

        Play.Run("call NoteBookDieWidget.OnClickMainMenu", "wait 2");
        Assert.True(Play.Showing<MainMenuView>() && !Play.Showing<NoteBookView>());
    }

    [Fact]
    public void LeadDeathLaterKeepsTheDaysAndLeadsToTicketsAndTheDiary()
    {
        NewGameAt(3);
        // "Shuttle" holds the ticket count as a string; "0" leaves none.
        PlayerPrefs.SetString("Shuttle", "0");
        string log = null;
        Play.Online(() => log = Log(KillLead));
        Assert.Matches("server\t/api/gameFail\t.*deathDay=3", log);
        Assert.True(PlayerPrefs.HasKey("Day_3") && PlayerPrefs.HasKey("LastHour"));
        NoteBookView notebook = UIController.instance.GetUI<NoteBookView>();
        Assert.StartsWith("refused", Play.Run("call NoteBookView.OnClick_ContinueOrGameOver"));

        Play.Run("call NoteBookView.LeftClickStart", "call NoteBookView.OnClick_TimeShuttle", "wait 1");
        Assert.True(Play.Showing<ShuttleView>() && UIController.instance.GetUI<ShuttleView>().ticketCountLabel.text == "0");
        Play.Run("call ShuttleView.OnClickBack", "wait 1");
        // Leaving the ticket view returns to the notebook on the page that was open, day 2.
        Assert.True(notebook.isShowing && notebook.currentDay == 2);

        Play.Run("tap btn_Back", "wait 1");
        Assert.True(Play.Showing<NoteView>());
        Assert.Equal("Day 2", UnityEngine.Object.FindObjectOfType<NoteDaysPan>().dayKey);

        // Without a snapshot of the last hour the diary still opens, on the days' end states.
        PlayerPrefs.DeleteKey("LastHour");
        Play.Run("call NoteView.CloseBtnClick", "wait 1", "tap btn_Back", "wait 1");
        Assert.True(Play.Showing<NoteView>());
        Assert.Equal("Day 2", UnityEngine.Object.FindObjectOfType<NoteDaysPan>().dayKey);
    }

    [Fact]
    public void TheDeathNotebooksTicketGoesBackToTheDayItNames()
    {
        NewGameAt(3);
        KillLead();
        Play.Run("call NoteBookView.LeftClickStart", "call NoteBookView.OnClick_TimeShuttle", "wait 1");
        // The page was turned back to day 2, yet the death notebook's ticket names day 3 and lands
        // there at hour 8. It spends one of the five tickets, leaving 4.
        Assert.Equal("Day 3", DialogText("shuttleDayLabel"));
        Play.Run("call PublicDialogView.OnClickConfirm", "wait 15");
        // One ticket is spent: 5 becomes 4.
        Assert.Equal((3, 8, 4), (GameManager.instance.currentDay, GameManager.instance.currentHour, GameReach.instance.GetShuttleCount()));
        Assert.True(GameManager.instance.user.LeadCha.isAlive && Play.Showing<HomePageView>() && !Play.Showing<NoteBookView>());
    }

    [Fact]
    public void CompanionDeathShowsDieViewAndPlayGoesOn()
    {
        NewGameAt(2);
        // Character 3 shows as "Carl‧Moss", with a U+2027 between the names.
        Character carl = new Character(3, new Vector3(-5, -1.2f, -1));
        GameManager.instance.JoinCha(carl);
        carl.changeLivePar(Fairy.LivePara.hp, -100000);
        Play.Run("wait 5");
        Assert.True(Play.Showing<DieView>() && UIController.instance.GetUI<DieView>().nameLabel.text == "Carl‧Moss");

        Play.Run("call DieView.OnClickConfirm", "wait 1", "call HomePageView.OnClickStartGame", "wait 30");
        Assert.True(Play.Showing<HomePageView>() && GameManager.instance.user.chas.Single().isLeading);
        // The day starts at hour 8, so one hour has run with the companion gone.
        Assert.Equal(9, GameManager.instance.currentHour);
    }

    [Fact]
    public void CompanionsDyingTogetherAllLeaveTheParty()
    {
        NewGameAt(2);
        foreach (int id in new[] { 2, 3, 5 })
        {
            Character companion = new Character(id, new Vector3(-5, -1.2f, -1));
            GameManager.instance.JoinCha(companion);
            companion.changeLivePar(Fairy.LivePara.hp, -100000);
        }
        Play.Run("wait 5");
        // Each dead companion gets its own DieView, so there is one confirm per death.
        for (int i = 0; i < 3; i++) Play.Run("call DieView.OnClickConfirm", "wait 1");
        Assert.True(GameManager.instance.user.chas.Single().isLeading);
    }

    [Fact]
    public void NotebookTurnsPagesAndKeepsTheNightNote()
    {
        NewGameAt(3);
        UIController.instance.Show<NoteBookView>();
        Play.Run("wait 3");
        NoteBookView notebook = UIController.instance.GetUI<NoteBookView>();
        Assert.True(notebook.btnContinue.activeSelf && !notebook.btnRight.activeSelf);
        Play.Run("call NoteBookView.LeftClickStart");
        Assert.Equal(2, notebook.currentDay);
        Assert.True(notebook.btnTimeShuttle.activeSelf && notebook.btnRight.activeSelf && !notebook.btnContinue.activeSelf);
        Play.Run("call NoteBookView.RightClickStart");
        Assert.Equal(3, notebook.currentDay);

        // The trailing U+3000 ideographic space is trimmed on save. Continuing from day 3 stores
        // the note as day 4's and drops the "TempNote" draft.
        notebook.noteLabel.text = "Cold night.\u3000";
        PlayerPrefs.SetString("TempNote", "draft");
        Play.Run("call NoteBookView.OnClick_ContinueOrGameOver", "wait 10");
        Assert.Equal("Cold night.", SerializeData.instance.GetNoteBookDataByDay(4).desc);
        Assert.False(PlayerPrefs.HasKey("TempNote"));

        Play.Run("call CharaDialogView.OnClickConfirm");
        // Showing with 0 opens ViewOnly; Back keeps the typed text as nightNote and in "TempNote".
        UIController.instance.Show<NoteBookView>(0);
        Play.Run("wait 1");
        Assert.Equal(NoteBookView.NoteBookMode.ViewOnly, notebook.mode);
        notebook.noteLabel.text = "Snow.";
        Play.Run("call NoteBookView.OnClick_Back", "wait 1");
        Assert.True(Play.Showing<HomePageView>());
        Assert.Equal(("Snow.", "Snow."), (GameManager.instance.user.nightNote, PlayerPrefs.GetString("TempNote")));
    }

    [Fact]
    public void BackFromAnEarlierPageKeepsTodaysNote()
    {
        NewGameAt(3);
        PlayerPrefs.SetString("TempNote", "Snow.");
        UIController.instance.Show<NoteBookView>(0);
        Play.Run("wait 1", "call NoteBookView.LeftClickStart", "call NoteBookView.OnClick_Back", "wait 1");
        Assert.Equal(("Snow.", "Snow."), (GameManager.instance.user.nightNote, PlayerPrefs.GetString("TempNote")));
    }

    [Fact]
    public void DiaryGoesBackToAnEarlierDayWithATicket()
    {
        NewGameAt(3);
        Assert.Equal(5, GameReach.instance.GetShuttleCount());
        // Day 2 has both its snapshot and its end state; day 3 has no end state while it runs.
        Assert.True(SerializeData.instance.hasDayData(2) && PlayerPrefs.HasKey("Day_2_End") && !PlayerPrefs.HasKey("Day_3_End"));
        OpenDiaryAt(2);
        Play.Run("call NoteView.EnterBtnClick", "wait 1");
        Assert.Equal("Day 2", DialogText("shuttleDayLabel"));

        Play.Run("call PublicDialogView.OnClickConfirm", "wait 15");
        Assert.Equal((2, 8), (GameManager.instance.currentDay, GameManager.instance.currentHour));
        Assert.True(GameManager.instance.user.LeadCha.isAlive && Play.Showing<HomePageView>());
        Assert.Equal(4, GameReach.instance.GetShuttleCount());
        // Going back to day 2 drops the later day's snapshot and keeps day 2's start and end.
        Assert.True(!PlayerPrefs.HasKey("Day_3") && PlayerPrefs.HasKey("Day_2") && PlayerPrefs.HasKey("Day_2_End"));
    }

    [Fact]
    public void DiaryRefusesWhileAnHourRunsOrWithoutSnapshot()
    {
        NewGameAt(3);
        Play.Run("call HomePageView.OnClickStartGame", "wait 1");
        OpenDiaryAt(2);
        Play.Run("call NoteView.EnterBtnClick");
        Assert.Contains("hint: Not while the hour runs.", Play.Run("screen"));
        Assert.False(Play.Showing<PublicDialogView>());

        // Waiting 60 lets the running hour finish before the diary is tried again.
        Play.Run("call NoteView.CloseBtnClick", "wait 60", "call CharaDialogView.OnClickConfirm");
        PlayerPrefs.DeleteKey("Day_3");
        Play.Run("call HomePageView.OnClick_NotebookButton", "wait 1", "call NoteView.EnterBtnClick", "wait 1");
        Assert.Equal("Day 3 has no record.", DialogText("messageLabel"));
        // A refusal spends no ticket and leaves the day unchanged.
        Assert.Equal((3, 5), (GameManager.instance.currentDay, GameReach.instance.GetShuttleCount()));
    }

    [Fact]
    public void TheDiaryShownAgainWhileItHidesStaysShown()
    {
        NewGameAt(2);
        Play.Run("call HomePageView.OnClick_NotebookButton", "wait 1");
        // Hide and Show in the same frame: the later Show has to win, so the view ends active.
        UIController.instance.Hide<NoteView>();
        UIController.instance.Show<NoteView>();
        Play.Run("wait 1");
        Assert.True(Play.Showing<NoteView>() && UIController.instance.GetUI<NoteView>().gameObject.activeSelf);
    }

    static void Finish()
    {
        // Polls for up to 40 × 0.5 s, 20 s, until the comic shows.
        Play.Run("call GameManager.StartNewDay 29", "wait 10", "call CharaDialogView.OnClickConfirm", "call GameManager.EndDay");
        for (int i = 0; i < 40 && !Play.Showing<ComicView>(); i++)
            Play.Run("wait 0.5");
    }

    [Fact]
    public void Day29EndsTheGameWithTheComicAndTheUnlock()
    {
        NewGameAt(1);
        string log = Log(Finish);
        Assert.Contains("PostLeaderboard Complate_1\t<LEADERBOARD_ID_COMPLATE_1>\t0\tFalse", log);
        Assert.True(Play.Showing<ComicView>());
        // The first completion records character 1 and mission count "0".
        Assert.Equal(("1", "0"), (PlayerPrefs.GetString("CompleteCharacter"), PlayerPrefs.GetString("CompleteMissionNum_1")));

        Play.Run("wait 3", "call ComicView.OnClickShowNextStep", "wait 1", "call ComicView.OnClickSkip", "wait 3");
        Assert.True(Play.Showing<MainMenuView>());
        Assert.Equal("Ben can now be played.", DialogText("messageLabel"));
        // The unlock flag is cleared once its message has been shown.
        Assert.False(PlayerPrefs.HasKey("ShowNewChaDialog"));
    }

    [Fact]
    public void ASecondCompletionKeepsTheRecordAndShowsNoUnlock()
    {
        NewGameAt(1);
        PlayerPrefs.SetString("CompleteCharacter", "1");
        PlayerPrefs.SetString("CompleteMissionNum_1", "4");
        Finish();
        Play.Run("wait 1", "call ComicView.OnClickSkip", "wait 3");
        Assert.True(Play.Showing<MainMenuView>() && !Play.Showing<PublicDialogView>());
        // A second completion leaves the recorded count of 4 as it was.
        Assert.Equal(("1", "4"), (PlayerPrefs.GetString("CompleteCharacter"), PlayerPrefs.GetString("CompleteMissionNum_1")));
        Assert.False(PlayerPrefs.HasKey("ShowNewChaDialog"));
    }

    [Fact]
    public void ASkipInTheComicsLastSecondsFinishesItOnce()
    {
        NewGameAt(1);
        Finish();
        // The skip lands in the comic's last seconds; the main menu must still be shown exactly
        // once.
        string log = Log(() => Play.Run("wait 16.5", "call ComicView.OnClickSkip", "wait 5"));
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "Show<MainMenuView>"));
    }

    static void BuyFromTheDiary(bool paid)
    {
        OpenDiaryAt(2);
        Play.Run("call NoteView.EnterBtnClick", "wait 2");
        Assert.Equal("Buy for 0.99 USD and get 5 tickets?", DialogText("notEnoughLabel"));
        if (paid)
            UnityPurchasing.TestSetNextPurchasePaid(Receipt);
        Play.Run("call PublicDialogView.OnClickConfirm", "wait 2");
    }

    [Fact]
    public void WithoutTicketsAnUnpaidPurchaseAddsNone()
    {
        NewGameAt(3);
        PlayerPrefs.SetString("Shuttle", "0");
        Play.Online(() => BuyFromTheDiary(false));
        Assert.True(Play.Showing<NoteView>() && !Play.Showing<PublicDialogView>());
        Assert.Equal((0, 3), (GameReach.instance.GetShuttleCount(), GameManager.instance.currentDay));
    }

    [Fact]
    public void APaidReceiptIsRefusedOnlineAndNoBuyIsOfferedOffline()
    {
        NewGameAt(3);
        PlayerPrefs.SetString("Shuttle", "0");
        Play.Online(() =>
        {
            BuyFromTheDiary(true);
            Assert.Equal("Check failed.", DialogText("messageLabel"));
            Assert.Equal("OK", DialogText("confirmLabel"));
            Play.Run("call PublicDialogView.OnClickConfirm", "wait 1");
        });
        Assert.True(Play.Showing<NoteView>() && GameReach.instance.GetShuttleCount() == 0);

        OpenDiaryAt(2);
        Play.Run("call NoteView.EnterBtnClick", "wait 2");
        Assert.Equal("No connection.", DialogText("messageLabel"));    // the ping fails, so no buy dialog
        Play.Run("call PublicDialogView.OnClickConfirm", "wait 1");
        Assert.True(Play.Showing<NoteView>() && GameReach.instance.GetShuttleCount() == 0);
    }

    [Fact]
    public void GiftGivesATicketAfterEightHoursOfServerTime()
    {
        GiftView gift = null;
        BoxCollider button = null;
        Play.Online(() =>
        {
            Play.Boot();
            gift = UnityEngine.Object.FindObjectOfType<GiftView>();
            button = gift.GetComponentInChildren<BoxCollider>();
            Play.Run("wait 2");
            long saved = long.Parse(PlayerPrefs.GetString(GiftView.GiftTimeKey));
            Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - saved, -5, 5);
            // The label starting "07:59:" shows GiftTimeDis as eight hours, with a second or two
            // gone.
            Assert.InRange(gift.GiftLeftTime, GiftView.GiftTimeDis - 5, GiftView.GiftTimeDis);
            Assert.Contains(gift.GetComponentsInChildren<UILabel>(), l => l.text.StartsWith("07:59:"));
            Assert.False(button.enabled);
            Assert.StartsWith("refused", Play.Run("call GiftView.OnGiftBtnClick"));

            // Backdating the saved time by GiftTimeDis minus 3 leaves 3 seconds to wait. After one
            // more second 1 to 3 remain and the button is still off; after five more it is on.
            PlayerPrefs.SetString(GiftView.GiftTimeKey, (saved - GiftView.GiftTimeDis + 3).ToString());
            gift.NewTimeStateCheck();
            Play.Run("wait 1");
            Assert.True(gift.GiftLeftTime is >= 1 and <= 3 && !button.enabled);
            Play.Run("wait 5");
            Assert.True(button.enabled);
            Play.Run("call GiftView.OnGiftBtnClick", "wait 1");
        });
        // Read after going offline: the gift raised tickets from 5 to 6 and turned its button off.
        Assert.Equal((6, "1", false), (GameReach.instance.GetShuttleCount(), DialogText("giftNumLabel"), button.enabled));

        Play.Run("call PublicDialogView.OnClickConfirm", "wait 1");
        Assert.Contains("nowifi", gift.GetComponentsInChildren<UISprite>().Select(s => s.spriteName));
    }

    [Fact]
    public void AnErrorFromTheTimeServiceLeavesTheGiftOffline()
    {
        // A time service that refuses the app key: its answer carries no result.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var server = new System.Net.HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // Only the first request is answered, with success 0 and no result.
        server.BeginGetContext(r =>
        {
            var answer = server.EndGetContext(r).Response;
            answer.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes("{\"success\":0,\"msg\":\"appkey error\"}"));
            answer.Close();
        }, null);
        // GAME_NET_HOST points the game at the stub; the finally clears it so later tests reach
        // the usual host.
        Environment.SetEnvironmentVariable("GAME_NET_HOST", "127.0.0.1:" + port);
        string log;
        try { log = Log(() => { Play.Boot(); Play.Run("wait 2"); }); }
        finally { Environment.SetEnvironmentVariable("GAME_NET_HOST", null); }
        // An error answer from the time service must not throw; the gift just shows the offline
        // sprite.
        Assert.DoesNotContain("Exception", log);
        Assert.Contains("nowifi", UnityEngine.Object.FindObjectOfType<GiftView>().GetComponentsInChildren<UISprite>().Select(s => s.spriteName));
    }

    [Fact]
    public void LeaderboardPostsThePlayMinutes()
    {
        Play.Boot();
        PlayerPrefs.SetString("GameTime", "150");
        string log = Log(() => GameAchievementManager.instance.PostLeaderboard("Complate_1"));
        // A stored "GameTime" of 150 is posted to the leaderboard as 2.
        Assert.Contains("PostLeaderboard Complate_1\t<LEADERBOARD_ID_COMPLATE_1>\t2\t", log);
    }
}
