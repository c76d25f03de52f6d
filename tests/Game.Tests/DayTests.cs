/*
 * Tests the day cycle by driving the game through Play scripts of taps, calls and waits, then
 * asserting on GameManager state, the lead character and the inventory. Most tests start from
 * NewGame, and several restart it partway to test a second case on a fresh game. Dismiss has to
 * run after anything that may open a dialog, loot window or comic, or later steps stall behind
 * that window. Hour, StartEvent and ChopWood build on these helpers, and Filter reaches
 * GameManager's private day-event filter by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The hours and the days: the hour's ticks, day events, night, meeting, weather, temperature, winter, complaints.</summary>
public class DayTests : PlayTests
{
    /// <summary>
    /// GM and Ann are re-read on each use, so after a second NewGame in one test they follow the
    /// new game's manager and lead character.
    /// </summary>
    static GameManager GM => GameManager.instance;
    static Character Ann => GM.user.LeadCha;

    /// <summary>A new game on day 1 for a player who did the guide in an earlier game.</summary>
    static void NewGame()
    {
        Play.Boot();
        GameReach.instance.CompleteGameGuide();
        Play.Run("call MainMenuView.OnClickNewGame", "wait 60");
        Dismiss();
    }

    /// <summary>Closes the dialogs and loot windows that wait for the player.</summary>
    static void Dismiss()
    {
        // Closes at most ten windows, one per pass with a second's wait; the first pass that finds
        // none of the four views showing returns, so a window left after ten passes stays open.
        for (int i = 0; i < 10; i++)
        {
            if (Play.Showing<CharaDialogView>()) Play.Run("call CharaDialogView.OnClickConfirm", "wait 1");
            else if (Play.Showing<PublicDialogView>()) Play.Run("call PublicDialogView.OnClickConfirm", "wait 1");
            else if (Play.Showing<LootItemView>()) Play.Run("call LootItemView.OnClickBlackMask", "wait 1");
            else if (Play.Showing<ComicView>()) Play.Run("call ComicView.OnClickSkip", "wait 1");
            else return;
        }
    }

    static void Hour()
    {
        Dismiss();
        // Six seconds is enough for an hour to end: AnHourRunsItsTicksAndEnds sees it still
        // running at 2 s and over by 6 s.
        Play.Run("call HomePageView.OnClickStartGame", "wait 6");
        Dismiss();
    }

    static void WaitFor(Func<bool> done, float seconds = 20)
    {
        // Polls in 0.1 s steps, checking done before each, so the default 20 s allows about 200
        // steps; the Assert after the loop fails the test if done never turned true.
        for (float t = 0; t < seconds && !done(); t += 0.1f) Play.Run("wait 0.1");
        Assert.True(done());
    }

    /// <summary>Starts the hour with the chosen day event queued, and waits for its object.</summary>
    static GameObject StartEvent(int id, string objectName)
    {
        GameManager.nextEventId = id;
        Play.Run("call HomePageView.OnClickStartGame");
        // With objectName null nothing is waited for, and the callers that pass null (the wild
        // animal tests) ignore what is returned.
        if (objectName != null) WaitFor(() => Host.Find(objectName) != null);
        return Host.Find(objectName ?? "");
    }

    /// <summary>Ann puts on the axe and goes to chop wood at desk 214 for one hour, or two.</summary>
    static void ChopWood(bool walk = true, bool twoHours = false)
    {
        // The indexer assumes item 406 is in the inventory; one is removed and a copy of it is
        // worn in the slot named by its equType.
        var axe = (Equipment)GM.inventory.GetItems()[406];
        GM.inventory.RemoveItem(406, 1);
        Ann.WearEquipmentDic[axe.equType] = (Equipment)axe.GetCopy();
        Play.Run("tap NO_001", "tap SO_214");
        // OnClickAdd raises the job from one hour to two before the create click.
        if (twoHours) Play.Run("call NumberSetWidget.OnClickAdd");
        Play.Run("call DeskCreateView.OnClickCreate");
        // With walk false the call returns while Ann is still on her way, which the start-hint
        // test relies on.
        if (walk) Play.Run("wait 3");
    }

    /// <summary>
    /// Invokes the private instance method filterDayEvent with the row and true and casts its
    /// result to bool; renaming it or changing its parameters breaks these tests only when they
    /// run, not when they compile.
    /// </summary>
    static bool Filter(DayEventData row) =>
        (bool)typeof(GameManager).GetMethod("filterDayEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(GM, new object[] { row, true });

    [Fact]
    public void AnHourRunsItsTicksAndEnds()
    {
        NewGame();
        Assert.Equal(8, GM.currentHour);
        int hungry = Ann.hungry;
        // Two seconds in, the hour is running; four more and it has ended at 9, with hunger
        // lowered by exactly one hourHungry (for example 100 to 95 if hourHungry were 5).
        Play.Run("call HomePageView.OnClickStartGame", "wait 2");
        Assert.True(GM.isRun);
        Play.Run("wait 4");
        Assert.Equal(9, GM.currentHour);
        Assert.True(GM.isWait);
        Assert.Equal(hungry - Ann.chaData.hourHungry, Ann.hungry);
    }

    [Fact]
    public void StartingWhileSomeoneWalksShowsTheHintThenTheHoursRunOnByThemselves()
    {
        NewGame();
        // A two-hour job is given but Ann is not yet at the desk, so the first start is refused
        // with the HomePageView_5 text; after 3 s a second start runs, and 5.5 s later the hour is
        // 9 and the next hour is already running without another click.
        ChopWood(walk: false, twoHours: true);
        Play.Run("call HomePageView.OnClickStartGame");
        Assert.False(GM.isRun);
        Assert.Contains(Common.L("HomePageView_5"), Play.Run("screen"));
        Play.Run("wait 3", "call HomePageView.OnClickStartGame", "wait 5.5");
        Assert.Equal(9, GM.currentHour);
        Assert.True(GM.isRun);
    }

    [Fact]
    public void TheDayEndsAtTwentyWithNightWeatherAndMeeting()
    {
        NewGame();
        int degree = GM.temperature.degree;
        // Twelve Hour calls cover 8:00 through 19:00; the extra 5 s wait and Dismiss carry the
        // day's end over into day 2 at 8:00.
        for (int hour = 8; hour < 20; hour++) Hour();
        Play.Run("wait 5");
        Dismiss();
        Assert.Equal(2, GM.currentDay);
        Assert.Equal(8, GM.currentHour);
        Assert.Equal(20003, GM.user.dayWeatherId);
        Assert.Equal("RainSEffect", GM.user.weatherEffect);
        Assert.Equal(degree - 2, GM.temperature.degree);
        Assert.Contains(GM.user.meetingEventId, new[] { 20001, 20002 });
        Assert.True(GM.isWait);
        // The diary tells the rain's warning, then the rain.
        Play.Run("wait 5");
        Dismiss();
        string diary = "myTxt: Rain is coming.\n  myNameTxt: Ann‧Lee\n  myTxt: Rain falls all day.";
        Assert.Contains(diary, Play.Run("call HomePageView.OnClick_NotebookButton", "wait 3", "screen"));
        // Shown again from its reused rows, it reads in the same order.
        Assert.Contains(diary, Play.Run("call NoteView.CloseBtnClick", "wait 2", "call HomePageView.OnClick_NotebookButton", "wait 3", "screen"));
    }

    [Fact]
    public void TheNightBeforeWinterPlaysTheComicAndJumpsToWinterEnd()
    {
        NewGame();
        // Set to the eve of winterStart at 19:00, so the hour started next is that day's last.
        GM.user.currentDay = Ann.chaData.winterStart - 1;
        GM.user.currentHour = 19;
        int sick = Ann.sick;
        Play.Run("call HomePageView.OnClickStartGame");
        WaitFor(Play.Showing<ComicView>);
        Dismiss();
        Play.Run("wait 5");
        Assert.Equal(Ann.chaData.winterEnd, GM.currentDay);
        Assert.Equal(8, GM.currentHour);
        Assert.Equal(sick + 1, Ann.sick);
    }

    [Fact]
    public void OverlappingFadeInsBothReachFullVolumeAndResumePlaysOnlyPausedLoops()
    {
        Play.Boot();
        // As a comic's sounds fade in, one starting before the last has finished.
        GameObject comic = new GameObject("Comic");
        // The second fade starts half a second into the first; two seconds later both volumes must
        // have reached 1.
        AudioSource first = AudioManager.FadeIn("SFX_1", comic, () => { });
        Play.Run("wait 0.5");
        AudioSource second = AudioManager.FadeIn("SFX_2", comic, () => { });
        Play.Run("wait 2");
        Assert.Equal(new[] { 1f, 1f }, new[] { first.volume, second.volume });

        AudioChannel bsfx = AudioManager.instance.GetChannel(AudioManager.ChannelID.BSFX);
        AudioSource stopped = bsfx.PlayLoop("SFX_1"), playing = bsfx.PlayLoop("SFX_2");
        // Of two loops on the BSFX channel, the one stopped before Pause must still be stopped
        // after Resume, while the other plays again.
        stopped.Stop();
        bsfx.Pause();
        bsfx.Resume();
        Assert.Equal(new[] { false, true }, new[] { stopped.isPlaying, playing.isPlaying });
    }

    [Fact]
    public void AnAirdropOpensWhenTappedAndGivesWood()
    {
        NewGame();
        // The indexer assumes item 101 is held at the start; the crate's collider is awaited as
        // the sign it can be tapped, and the tap adds 3 to item 101.
        int wood = GM.inventory.GetItems()[101].amount;
        GameObject crate = StartEvent(10002, "SO_AirBorn");
        WaitFor(() => crate.GetComponent<BoxCollider>().enabled);
        Play.Run("tap SO_AirBorn", "wait 1");
        Assert.Equal(wood + 3, GM.inventory.GetItems()[101].amount);
        // From 10:00 on, a tap on the loot's mask brings the robot's word on the gift.
        GM.user.currentHour = 10;
        Play.Run("call LootItemView.OnClickBlackMask", "wait 1");
        Assert.Equal("Nice, a gift from the sky.", UIController.instance.GetUI<CharaDialogView>().messageLabel.text);
        Dismiss();
        // The hour was set to 10 above, so this hour ends at 11.
        Play.Run("wait 6");
        Assert.Equal(11, GM.currentHour);
    }

    [Fact]
    public void BugsKilledInTimeHurtNobodyButABugLeftAloneBites()
    {
        NewGame();
        StartEvent(10003, "SO_Bug");
        // Three taps and 8 s leave hp at 100 and SO_Bug gone; in the second game it is left alone
        // until it goes, and hp ends 5 lower at 95.
        Play.Run("tap SO_Bug", "tap SO_Bug", "tap SO_Bug", "wait 8");
        Assert.Equal(100, Ann.hp);
        Assert.Null(Host.Find("SO_Bug"));

        NewGame();
        StartEvent(10003, "SO_Bug");
        WaitFor(() => Host.Find("SO_Bug") == null);
        Assert.Equal(95, Ann.hp);
    }

    [Fact]
    public void AThiefDrivenOffStealsNothingButOneLeftAloneSteals()
    {
        NewGame();
        // The total is summed over every stack; driving the thief off with three taps leaves it
        // unchanged, while an untouched thief ends with the loot window showing and the total
        // lower.
        int items = GM.inventory.GetItems().Values.Sum(i => i.amount);
        StartEvent(10004, "SO_Thief");
        Play.Run("tap SO_Thief", "tap SO_Thief", "tap SO_Thief", "wait 3");
        Assert.Null(Host.Find("SO_Thief"));
        Assert.Equal(items, GM.inventory.GetItems().Values.Sum(i => i.amount));

        NewGame();
        StartEvent(10004, "SO_Thief");
        WaitFor(Play.Showing<LootItemView>);
        Assert.True(items > GM.inventory.GetItems().Values.Sum(i => i.amount));
    }

    [Fact]
    public void AWildAnimalComesOnlyToTheChoppingBlockAndCanBeFled()
    {
        NewGame();
        // Without the chopping job the animal event passes as an ordinary hour, ending at 9 with
        // no battle; after ChopWood it shows the escape button, and fleeing costs 5 mood, leaves
        // Ann alive and lets the hour run on to 10.
        StartEvent(10005, null);
        Play.Run("wait 6");
        Assert.Equal(9, GM.currentHour);
        Assert.False(GM.isExperienceBattleEvent);

        ChopWood();
        StartEvent(10005, null);
        WaitFor(() => MainUI.instance.escapeBtn.gameObject.activeSelf);
        int mood = Ann.mood;
        Play.Run("call EscapeBtn.OnClickEscapeBtn", "wait 8");
        Assert.Equal(mood - 5, Ann.mood);
        Assert.True(Ann.isAlive);
        Assert.False(GM.isExperienceBattleEvent);
        WaitFor(() => GM.currentHour == 10);
    }

    [Fact]
    public void AWildAnimalFoughtWhileAnotherIsOutExploringLeavesTheExplorerOutOfTheFight()
    {
        NewGame();
        // Character 2 joins and is sent out exploring through map button 1 before the animal
        // comes; after the loot is closed, Ben must still be exploring and neither character in
        // battle.
        var ben = new Character(2, Vector3.zero);
        GM.JoinCha(ben);
        ChopWood();
        Play.Run("tap NO_002", "wait 1", "call HomePageView.OnClick_Btn_GoOut", "wait 1", "tap MapBtn_1", "wait 1", "call MapView.OnClick_Go", "wait 1",
            "call ExploreInventorySelectView.OnClick_Btn_Start", "wait 1");
        StartEvent(10005, null);
        WaitFor(Play.Showing<LootItemView>);                // Ann kills the animal
        Play.Run("call LootItemView.OnClickBlackMask", "wait 3");
        Assert.True(ben.isExplore);
        Assert.False(Ann.battleController.isInBattle);
        Assert.False(ben.battleController.isInBattle);
    }

    [Fact]
    public void AStrangerJoinsButNotAFullTeam()
    {
        NewGame();
        var join = GameDataManager.instance.dayEventDic[10006];
        // Refused on day 1, accepted on day 2, and refused again once the stranger has joined and
        // playChaList holds two.
        Assert.False(Filter(join));
        GM.user.currentDay = 2;
        Assert.True(Filter(join));
        StartEvent(10006, "SO_Join");
        WaitFor(() => GM.playChaList.Count == 2);
        Assert.Equal(join.eventSuccessReward.newChaId, GM.playChaList[1].id);
        Assert.False(Filter(join));

        NewGame();
        GM.user.currentDay = 2;
        // Ann plus characters 2 and 3 make three and the event still passes; character 5 as a
        // fourth makes it fail.
        foreach (int id in new[] { 2, 3 }) GM.JoinCha(new Character(id, Vector3.zero));
        Assert.True(Filter(join));
        GM.JoinCha(new Character(5, Vector3.zero));
        Assert.False(Filter(join));
    }

    [Fact]
    public void DayEventsAreFilteredByTimeUseAndDesk()
    {
        NewGame();
        var rows = GameDataManager.instance.dayEventDic;
        // 10002 fails on day 1, passes on day 2 and fails again once it is in dayChooseEventId;
        // 10005 passes only after ChopWood, and 20003 fails on day 2.
        Assert.False(Filter(rows[10002]));
        GM.user.currentDay = 2;
        Assert.False(Filter(rows[20003]));
        Assert.False(Filter(rows[10005]));
        Assert.True(Filter(rows[10002]));
        GM.user.dayChooseEventId.Add(10002);
        Assert.False(Filter(rows[10002]));
        ChopWood();
        Assert.True(Filter(rows[10005]));
    }

    [Fact]
    public void ChooseEventTakesTheHigherPriorityTiersFirst()
    {
        NewGame();
        List<BaseEventData> Rows(params int[] priorities) => priorities.Select((p, i) =>
        {
            // Every row is built from the first line of the DayEvents data, so the rows differ
            // only in the priority and id set here.
            var row = new DayEventData(Resources.Load<TextAsset>("Data/DayEvents").text.Split('\n')[0]) { priority = p };
            row.id = i;
            return (BaseEventData)row;
        }).ToList();
        // From priorities 3, 2, 1, 2, 0 asking for two gives one priority-1 and one priority-2
        // row, with neither the 3 nor the 0; from 0, 4, 0, 3 asking for five gives only the 3.
        var chosen = GM.ChooseEvent(2, Rows(3, 2, 1, 2, 0));
        Assert.Equal(2, chosen.Count);
        Assert.Contains(chosen, e => e.priority == 1);
        Assert.Contains(chosen, e => e.priority == 2);
        Assert.Equal(new[] { 3 }, GM.ChooseEvent(5, Rows(0, 4, 0, 3)).Select(e => e.priority));
    }

    [Fact]
    public void TemperatureFollowsItsRuleTheFurnaceAndTheWeather()
    {
        NewGame();
        int degree = GM.temperature.degree;
        Play.Run("tap SO_508", "wait 1");
        // Finds the wood widget (item 101) shown after tapping SO_508; First throws if none is
        // there, so the tap and its wait must come first.
        ItemWidget wood = UnityEngine.Object.FindObjectsOfType<ItemWidget>().First(w => w.item != null && w.item.id == 101);
        Host.Drag(wood.gameObject, Host.Find("SO_501"));
        Assert.Equal(degree + 2, GM.temperature.degree);
        Play.Run("tap SO_508", "wait 1");

        // With degreeChange -1 and degreeChangeTime 2 the furnace's +2 holds through one hour and
        // drops to +1 after the second.
        GM.user.degreeChange = -1;
        GM.user.degreeChangeTime = 2;
        Hour();
        Assert.Equal(degree + 2, GM.temperature.degree);
        Hour();
        Assert.Equal(degree + 1, GM.temperature.degree);

        GM.user.weatherEffect = "RainSEffect";
        // A sickness chance of 100 in rain leaves Ann well before ChopWood and sick after it.
        GM.temperature.sickWeatherDic["RainSEffect"] = 100;
        GM.temperature.CheckWeatherEvent();
        Assert.Equal(0, Ann.sick);
        ChopWood();
        GM.temperature.CheckWeatherEvent();
        Assert.Equal(1, Ann.sick);
    }

    [Fact]
    public void OnlyCompanionsLeaveOrDieAndOnlyBelowTheirThresholds()
    {
        NewGame();
        var ben = new Character(2, Vector3.zero);
        GM.JoinCha(ben);
        Ann.changeLivePar(Fairy.LivePara.mood, -100);
        Ann.changeLivePar(Fairy.LivePara.hp, -95);
        // Ann at 100 less mood and 95 less hp is never taken in 20 tries; once Ben's mood drops,
        // at least one of 20 tries removes someone, and only Ann is left.
        for (int i = 0; i < 20; i++) Assert.False(GM.user.AttempChaLeaveOrDie());
        ben.changeLivePar(Fairy.LivePara.mood, -100);
        Assert.Contains(Enumerable.Range(0, 20).Select(i => GM.user.AttempChaLeaveOrDie()), left => left);
        Assert.Equal(new[] { Ann }, GM.playChaList);
    }

    [Fact]
    public void ComplaintsWaitTillElevenOnDayOneAndNeverRepeatTheLastType()
    {
        NewGame();
        var complaints = GM.user.complainManager;
        // Hunger is lowered, yet before 11 on day 1 no complaint is made; at 11 it is Hungry, and
        // after OnEndDayAction the next one is some other type.
        Ann.changeLivePar(Fairy.LivePara.hungry, -100);
        complaints.AttempChaComplain(Ann);
        Assert.Equal(ComplainType.None, Ann.lastComplainType);

        GM.user.currentHour = 11;
        complaints.AttempChaComplain(Ann);
        Assert.Equal(ComplainType.Hungry, Ann.lastComplainType);
        complaints.OnEndDayAction();
        complaints.AttempChaComplain(Ann);
        Assert.NotEqual(ComplainType.Hungry, Ann.lastComplainType);
        Assert.NotEqual(ComplainType.None, Ann.lastComplainType);

        // A second complaint on the same day, at a later hour, takes the first one's place.
        GM.user.currentHour = 14;
        complaints.AttempChaComplain(Ann);
        Assert.Equal(ComplainType.Hungry, Ann.lastComplainType);
        // Ann's entry starts with the complaint type's name and a comma.
        Assert.StartsWith("Hungry,", complaints.AVPComplainChaDic[Ann]);
    }
}
