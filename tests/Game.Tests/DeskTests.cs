/*
 * Plays whole desk and item scenarios through Play.Run script commands (tap, call, wait, drag,
 * hold, key, screen) and then checks the game's state directly. Every test starts with NewGame,
 * which boots the game, sets the guide flag, starts a new game and dismisses the opening line.
 * Hours presses the clock and then Finish polls until the game waits again, confirming any dialog
 * line that shows on the way. Open selects Ann (NO_001) before tapping a desk, and Repair, Build
 * and Feed are built on top of it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The desk jobs (work, build, repair, dismantle, collect) and the item jobs (eat and use, equip, blueprints).</summary>
public class DeskTests : PlayTests
{
    /// <summary>
    /// These properties look up the singletons on every access, so each one reads the instances of
    /// the current boot.
    /// </summary>
    static GameManager Game => GameManager.instance;
    /// <summary>
    /// Ann is the first character in the user's list.
    /// </summary>
    static Character Ann => Game.user.chas[0];
    static DeskCreateView Panel => UIController.instance.GetUI<DeskCreateView>();
    static DeskInventoryWidget Shelf => UIController.instance.GetUI<HomePageView>().deskInventoryWidget;

    // A new game for a player who has been through the guide, on day 1 with the morning line read.
    static void NewGame()
    {
        Play.Boot();
        // The flag is written before the new-game call so that it is already set when the game
        // starts.
        PlayerPrefs.SetString("Game_Guide", "true");
        Play.Run("call MainMenuView.OnClickNewGame", "wait 60");
        Read();
    }

    /// <summary>
    /// Confirms a dialog line only if one is showing, so it does nothing when none is up and can
    /// follow any step.
    /// </summary>
    static void Read()
    {
        CharaDialogView line = UIController.instance.GetUI<CharaDialogView>();
        if (line != null && line.isShowing) Play.Run("call CharaDialogView.OnClickConfirm", "wait 1");
    }

    // One press of the clock: the hours run until the game waits for the player again.
    static void Hours()
    {
        Play.Run("call HomePageView.OnClickStartGame");
        Finish();
    }

    static void Finish()
    {
        // Waits in one-unit steps until the game waits for the player, confirming each line that
        // appears during the hours; the cap of 60 keeps a game that never waits from stalling the
        // test.
        for (int i = 0; i < 60 && !Game.isWait; i++) { Play.Run("wait 1"); Read(); }
        // One more wait and read after the wait state catches a line that shows just as the hours
        // stop.
        Play.Run("wait 1");
        Read();
    }

    // Chooses Ann and taps the desk.
    static void Open(string desk) { Play.Run("tap NO_001", "wait 1", "tap " + desk, "wait 1"); }

    static Desk Desk(int id) { return CollisionModeManager.instance.GetDeskById(id); }
    static int Count(int id) { return Game.inventory.getItemCountById(id); }
    /// <summary>
    /// A button counts as greyed when its BoxCollider is off.
    /// </summary>
    static bool Enabled(GameObject button) { return button.GetComponent<BoxCollider>().enabled; }

    /// <summary>
    /// Opening the desk and pressing repair takes the materials and assigns Ann; the job itself
    /// only happens during the hours.
    /// </summary>
    static void Repair(string desk) { Open(desk); Play.Run("call DeskCreateView.OnClickRepair", "wait 1"); Hours(); }

    // Picks the design at the workbench and places it on the map point.
    static void Build(int id, string point)
    {
        Open("SO_201");
        // The design is tapped, then create, then a map point, then confirm; no hours run here, so
        // the new desk is still in its create state afterwards.
        Play.Run("tap " + Design(id), "wait 1", "call DeskCreateView.OnClickCreate", "wait 1", "tap " + point, "wait 1", "call DeskCreateView.OnClickConfirm", "wait 1");
    }

    // The design's cell in the panel's grid.
    static string Design(int id)
    {
        // First throws if the grid has no cell for the id; Play.Nth turns the cell into a name
        // that the tap command can address.
        return Play.Nth(Panel.grid.GetComponentsInChildren<DeskCreateUISmallpartWidget>().First(w => w.item.id == id).gameObject);
    }

    static GameObject Widget(InventoryView view, int item)
    {
        // Empty cells are skipped through the null check, and Single throws unless exactly one
        // cell holds the item.
        return view.inventoryItemContainer.GetComponentsInChildren<InventoryItemWidget>().Single(w => w.item != null && w.item.id == item).gameObject;
    }

    static void Feed(string desk, int item, string target)
    {
        // The desk is tapped only when its shelf isn't already open, so several feeds in a row
        // from one desk reuse the open shelf.
        if (!Shelf.IsShowing || Shelf.currentDesk.name != desk) Play.Run("tap " + desk, "wait 1");
        Play.Run("drag " + Play.Nth(Shelf.choose.GetGuideObj(item)) + " " + target, "wait 1");
    }

    [Fact]
    public void RepairNeedsSomeoneThenTakesItsMaterialsAndHours()
    {
        NewGame();
        // Without a selected character, tapping the desk only gives a hint.
        Assert.Contains("hint: Choose someone to repair it.", Play.Run("tap SO_202", "wait 1", "screen"));
        Assert.False(Panel.isShowing);

        Open("SO_202");
        Play.Run("call DeskCreateView.OnClickRepair", "wait 1");
        // 10 wood at the start (see the empty-woodpile test) minus 2 for this repair leaves 8.
        Assert.Equal(8, Count(101));
        // The materials and the worker are committed as soon as repair is pressed, before any hour
        // runs.
        Assert.Same(Ann, Desk(202).currentCha);
        Hours();
        Assert.False(Desk(202).isShabby);
        Assert.Null(Ann.chooseDesk);
    }

    [Fact]
    public void ADeskWithNoRuinsIsRepairedAfterAnEventWrecksIt()
    {
        NewGame();
        // Wrecks desk 214 directly instead of waiting for an event.
        CollisionModeManager.instance.ShabbyDeskById(214);
        Repair("SO_214");
        Assert.True(Desk(214).isIdleState && !Desk(214).isShabby);
        Assert.Null(Ann.chooseDesk);
    }

    [Fact]
    public void ADesksPanelShowsTheExtraDescriptionOfItsOwnDeskOnly()
    {
        NewGame();
        Open("SO_214");
        Assert.Contains("extraDesc: Chop wood here.", Play.Run("screen"));
        // Escape closes the first panel before the workbench is opened.
        Assert.DoesNotContain("extraDesc", Play.Run("key Escape", "wait 1", "tap SO_201", "wait 1", "screen"));
    }

    [Fact]
    public void WorkMakesTheBatchAndTheRipeDeskIsCollected()
    {
        NewGame();
        Repair("SO_202");
        Open("SO_202");
        // One Add raises the batch count from 1 to 2 before the job is created.
        Play.Run("call NumberSetWidget.OnClickAdd", "call DeskCreateView.OnClickCreate", "wait 1");
        Assert.Equal(2, Desk(202).continuousWork);
        // The clock is started without Finish so that a tap in the middle of the hours shows the
        // time left.
        Play.Run("call HomePageView.OnClickStartGame", "wait 1");
        Assert.Contains("hint: 4 hours left.", Play.Run("tap SO_202", "wait 1", "screen"));
        Finish();

        for (int i = 0; i < 4 && !Desk(202).isWaitGain; i++) Hours();
        Assert.True(Desk(202).isWaitGain);
        Play.Run("wait 2");
        Host.Tap(Desk(202).ripeController.itemWidget.gameObject);
        Play.Run("wait 1");
        // 2 at the start plus 2 batches of 2 each gives 6.
        Assert.Equal(2 + 2 * 2, Count(105));
        Assert.True(Desk(202).isIdleState);
    }

    [Fact]
    public void TheWorkbenchBuildsADeskOnAFreePoint()
    {
        NewGame();
        Repair("SO_201");
        Build(203, "MP_Point_2");
        Assert.True(Desk(203).isCreateState);
        Assert.Equal(5, Count(101));
        Hours();
        Assert.True(Desk(203).isIdleState);
        // Index 1 of pointList is MP_Point_2.
        Assert.Same(Desk(203), CollisionModeManager.instance.mapManager.pointList[1].desk);

        // One kitchen is the most there may be, and with every point taken nothing more fits.
        Open("SO_201");
        // The trash button is hidden on the workbench; a built desk shows it (see the dismantle
        // test).
        Assert.False(Panel.trash.gameObject.activeSelf);
        Assert.Equal("No more of this can be built.", Panel.notice.text);
        Assert.False(Enabled(Panel.btnCreate));
        // Pointing every map point at desk 203 leaves no free space.
        CollisionModeManager.instance.mapManager.pointList.ForEach(p => p.SetDesk(Desk(203)));
        Play.Run("tap " + Design(204), "wait 1");
        Assert.Equal("There is no free space.", Panel.notice.text);
        Assert.StartsWith("refused", Play.Run("call DeskCreateView.OnClickCreate"));

        // The placing buttons show only while placing; confirming before a point is chosen builds nothing.
        CollisionModeManager.instance.mapManager.pointList.ForEach(p => p.SetDesk(null));
        Play.Run("tap " + Design(204), "wait 1");
        // Confirm is refused because the placing buttons only show after create.
        Assert.Equal("refused DeskCreateView.OnClickConfirm: btnConfirm is not showing", Play.Run("call DeskCreateView.OnClickConfirm"));
        // Create then confirm without tapping a point, so no desk is built and the wood stays at
        // 5.
        Play.Run("call DeskCreateView.OnClickCreate", "wait 1", "call DeskCreateView.OnClickConfirm", "wait 1");
        Assert.Null(Desk(204));
        Assert.Equal(5, Count(101));
    }

    [Fact]
    public void DismantlingGivesHalfTheMaterialsBackRoundedUp()
    {
        NewGame();
        Repair("SO_201");
        Build(203, "MP_Point_1");
        Hours();
        Open("SO_203");
        Assert.True(Panel.trash.gameObject.activeSelf);
        Play.Run("call DeskCreateView.OnClickDestroy", "wait 1", "call ResolveView.OnConfirmDestroy", "wait 1");
        Assert.True(Desk(203).isResolveState);
        Hours();
        Assert.Null(Desk(203));
        // The dismantled desk gives 2 wood back on top of the 5 left after building it.
        Assert.Equal(5 + 2, Count(101));
    }

    [Fact]
    public void DismantlingWithTooFewHoursLeftShowsTheDialog()
    {
        NewGame();
        Repair("SO_201");
        Build(204, "MP_Point_1");
        Hours();
        // With the clock at the day's end there are no hours left for the dismantling job.
        Game.user.currentHour = GameManager.dayEndHour;
        Open("SO_204");
        Assert.Contains("Not enough time today.", Play.Run("call DeskCreateView.OnClickDestroy", "wait 1", "call ResolveView.OnConfirmDestroy", "wait 1", "screen"));
        Assert.True(Desk(204).isIdleState);
    }

    [Fact]
    public void TooFewMaterialsOrHoursGreyTheButtonAndCancellingRefunds()
    {
        NewGame();
        Repair("SO_201");
        Build(203, "MP_Point_1");
        Hours();
        Open("SO_203");
        Assert.True(Enabled(Panel.btnCreate));
        // Two Adds make 3 batches, more than the materials cover.
        Play.Run("call NumberSetWidget.OnClickAdd", "call NumberSetWidget.OnClickAdd");
        Assert.False(Enabled(Panel.btnCreate));
        Play.Run("call NumberSetWidget.OnClickReduce");
        Assert.True(Enabled(Panel.btnCreate));
        // With three hours left, an Add and a Reduce bring the count back to 2 and refresh the
        // button, which is now greyed for lack of hours.
        Game.user.currentHour = GameManager.dayEndHour - 3;
        Play.Run("call NumberSetWidget.OnClickAdd", "call NumberSetWidget.OnClickReduce");
        Assert.False(Enabled(Panel.btnCreate));
        Game.user.currentHour = 12;

        // Add and Reduce leave 2 batches again; creating them takes every 106 and 105.
        Play.Run("call NumberSetWidget.OnClickAdd", "call NumberSetWidget.OnClickReduce", "call DeskCreateView.OnClickCreate", "wait 1");
        Assert.Equal(0, Count(106));
        Assert.Equal(0, Count(105));
        // A long press on Ann's head (the first).
        Play.Run("hold StateWidget(Clone) 2");
        // Cancelling refunds both materials in full.
        Assert.Equal(2, Count(106));
        Assert.Equal(2, Count(105));
        Assert.True(Desk(203).isIdleState);
    }

    [Fact]
    public void TheStudyTeachesTheBlueprintShownInTheInventory()
    {
        NewGame();
        Repair("SO_201");
        Build(206, "MP_Point_3");
        Hours();
        Open("SO_206");
        Play.Run("call DeskCreateView.OnClickLeram", "wait 1");
        // Up to four presses of the clock, stopping as soon as the study has something to collect.
        for (int i = 0; i < 4 && !Desk(206).isWaitGain; i++) Hours();
        Assert.Contains("You learned the backpack plan.", Play.Run("tap SO_206", "wait 1", "screen"));
        Assert.Contains(301, Game.user.learnDesignsItemId);

        Play.Run("call PublicDialogView.OnClickConfirm", "wait 1", "call HomePageView.OnClickInventor", "wait 1", "call InventoryView.OnClick_BlueprintTab", "wait 1");
        // Single checks that the blueprint tab holds exactly one plan.
        InventoryItemWidget plan = UIController.instance.GetUI<InventoryView>().inventoryItemContainer.GetComponentsInChildren<InventoryItemWidget>().Single(w => w.item != null);
        Host.Tap(plan.gameObject);
        Assert.Contains("itemNameLabel: Backpack plan (learned)", Play.Run("wait 1", "screen"));
    }

    [Fact]
    public void EatingChangesHungerAndWoodFeedsTheStove()
    {
        NewGame();
        Feed("SO_506", 105, "NO_001");
        // Eating item 105 sets hunger to 90 and leaves 1 of the 2 at the start.
        Assert.Equal(90, Ann.hungry);
        Assert.Equal(1, Count(105));
        Assert.True(Ann.actionController.transform.Find("hungryEffect").GetComponent<EffectsController>().isPlaying);
        Feed("SO_506", 119, "NO_001");
        // Item 119 fills hunger to its maximum and also sets mood to 85.
        Assert.Equal(Ann.liveParasMax[Fairy.LivePara.hungry], Ann.hungry);
        Assert.Equal(85, Ann.mood);

        int degree = Game.user.degree;
        // Wood dragged onto the stove raises degree by 2 and takes one wood: 10 - 1 = 9.
        Feed("SO_508", 101, "SO_501");
        Assert.Equal(degree + 2, Game.user.degree);
        Assert.Equal(9, Count(101));
    }

    [Fact]
    public void ACureIsRefusedWithNothingToCureOrOneAlreadyWorking()
    {
        NewGame();
        // The cure is refused while Ann isn't sick, and the item is kept.
        Feed("SO_507", 120, "NO_001");
        Assert.Contains("hint: Not sick now.", Play.Run("screen"));
        Assert.Equal(1, Count(120));

        // Sickness level 2 plus one more medicine sets up the duplicate cure below.
        Ann.changeSick(2);
        Game.inventory.CreateItem(120, 1);
        Feed("SO_507", 120, "NO_001");
        Assert.Single(Ann.durgList);
        Feed("SO_507", 120, "NO_001");
        Assert.Contains("hint: A medicine is already working.", Play.Run("screen"));
        // The second medicine is refused and stays in the inventory.
        Assert.Equal(1, Count(120));

        Feed("SO_507", 121, "NO_001");
        Assert.Contains("hint: No wound now.", Play.Run("screen"));
        Assert.Equal(1, Count(121));

        // The medicine works once its hours (the sickness level) have passed.
        Hours();
        Assert.Equal(2, Ann.sick);
        Hours();
        Assert.Equal(1, Ann.sick);
        Assert.Empty(Ann.durgList);
    }

    [Fact]
    public void AnEmptyStorageDeskShowsItsHint()
    {
        NewGame();
        // Removing all 10 wood empties the Woodpile.
        Game.inventory.RemoveItem(101, 10);
        Assert.Contains("hint: The Woodpile is empty.", Play.Run("tap SO_508", "wait 1", "screen"));
        Assert.False(Shelf.IsShowing);
    }

    [Fact]
    public void DraggingAStorageDesksLastItemAwayLeavesTheSceneTakingTaps()
    {
        NewGame();
        // Six drags empty desk 506's shelf.
        foreach (int item in new[] { 105, 105, 106, 106, 119, 119 }) Feed("SO_506", item, "NO_001");
        Assert.Empty(Game.inventory.GetConsumeByDeskId(506));
        // Sets the event that the next hour runs.
        GameManager.nextEventId = 10002;
        Play.Run("call HomePageView.OnClickStartGame", "wait 6", "tap SO_AirBorn", "wait 1");
        // 13 wood shows that the tap on SO_AirBorn was taken after the shelf emptied.
        Assert.Equal(13, Count(101));
    }

    [Fact]
    public void TheAxeGoesOnAndOffButNotWhileItsJobRuns()
    {
        NewGame();
        Game.inventory.CreateItem(421, 1);
        Game.inventory.CreateItem(431, 1);
        Play.Run("call HomePageView.OnClickInventor", "wait 1", "call InventoryView.OnClick_EquipmentTab", "wait 1");
        InventoryView view = UIController.instance.GetUI<InventoryView>();
        // Two taps on an item's cell put it on.
        Host.Tap(Widget(view, 406));
        Host.Tap(Widget(view, 406));
        Assert.Equal(406, Ann.WearEquipmentDic[Equipment.EquipmentType.Weapon].id);
        Assert.Equal(0, Count(406));

        // The worn-weapon slot is kept and tapped again later in the test.
        GameObject worn = view.backpackItemContainer.weaponEquipmentWidget.gameObject;
        Host.Tap(worn);
        Host.Tap(worn);
        Assert.Null(Ann.WearEquipmentDic[Equipment.EquipmentType.Weapon]);
        Assert.Equal(1, Count(406));

        // A second bag takes the place of the first, which goes back.
        foreach (int bag in new[] { 421, 431 })
        {
            Host.Tap(Widget(view, bag));
            Host.Tap(Widget(view, bag));
        }
        Assert.Equal(431, Ann.WearEquipmentDic[Equipment.EquipmentType.Bag].id);
        // The first bag went back into the inventory.
        Assert.Equal(1, Count(421));

        // The chopping block needs the axe: while the job waits, taking it off asks first; while it runs, it stays on.
        Host.Tap(Widget(view, 406));
        Host.Tap(Widget(view, 406));
        Play.Run("call InventoryView.OnClick_Back", "wait 1");
        Open("SO_214");
        // The chopping-block job is created but not started, so it is still waiting when the axe
        // is tapped.
        Play.Run("call DeskCreateView.OnClickCreate", "wait 1", "call HomePageView.OnClickInventor", "wait 1", "call InventoryView.OnClick_EquipmentTab");
        Host.Tap(worn);
        Host.Tap(worn);
        Assert.Contains("Take this off? The job that needs it is cancelled.", Play.Run("wait 1", "screen"));
        // Cancel keeps the axe on; the clock is then started so that the job is running when the
        // inventory is opened again.
        Play.Run("call PublicDialogView.OnClickCancel", "wait 1", "call InventoryView.OnClick_Back", "wait 1", "call HomePageView.OnClickStartGame", "wait 1", "call HomePageView.OnClickInventor", "wait 1", "call InventoryView.OnClick_EquipmentTab");
        Assert.True(view.isShowing && Ann.jobNeedEqu(Equipment.EquipmentType.Weapon));
        Host.Tap(worn);
        Host.Tap(worn);
        // While the job runs, the two taps leave the axe on.
        Assert.Equal(406, Ann.WearEquipmentDic[Equipment.EquipmentType.Weapon].id);
    }
}
