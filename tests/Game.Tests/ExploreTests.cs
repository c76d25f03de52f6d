using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ExploreTests : PlayTests
{
    static ExploreController Ex => GameManager.instance.exploreController;
    static InventoryManager Home => GameManager.instance.inventory;
    static ExploreRecView Rec => UIController.instance.GetUI<ExploreRecView>();

    // A new game of a player who finished the day-1 guide before (PlayerPrefs Game_Guide), on day 1 at 8:00.
    static void NewGame()
    {
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        File.WriteAllText(prefs, "{\"string\":{\"Game_Guide\":\"true\"}}");
        Play.Boot(1, prefs);
        Play.Run("call MainMenuView.OnClickNewGame", "wait 60", "call CharaDialogView.OnClickConfirm", "wait 2");
    }

    // Lee goes out, picks the ruin on the map and opens the bag.
    static void ChooseRuin(int ruin)
    {
        Play.Run("tap NO_001", "wait 1", "call HomePageView.OnClick_Btn_GoOut", "wait 1", "tap MapBtn_" + ruin, "wait 1", "call MapView.OnClick_Go", "wait 1");
    }

    // Two taps on an item's cell in the home inventory beside the bag move one into the bag.
    static void Pack(int itemId)
    {
        SmallInventoryWidget small = UIController.instance.GetUI<ExploreInventorySelectView>().masllBag;
        GameObject cell = small.consumable.GetComponentsInChildren<WarehouseItemWidget>().First(w => w.item.id == itemId).gameObject;
        Host.Tap(cell);
        Host.Tap(cell);
    }

    // Start, then run the hour(s) of the walk and close the arrival dialog.
    static void Arrive()
    {
        Play.Run("call ExploreInventorySelectView.OnClick_Btn_Start", "wait 1", "call HomePageView.OnClickStartGame", "wait " + (6 * Ex.data.moveTime + 3),
            "call PublicDialogView.OnClickConfirm", "wait 3");
    }

    // Walks to a reward point, searches it, picks the chest's item and takes count units of it.
    static void Search(int point, int itemId, int count)
    {
        Play.Run("tap " + Play.Nth(ExploreScene.instance.rewardPointList[point].gameObject), "wait 8");
        GameObject cell = Rec.bagWidget.chestWidget.GetComponentsInChildren<WarehouseItemWidget>().First(w => w.item.id == itemId).gameObject;
        for (int i = 0; i <= count; i++)
            Host.Tap(cell);
    }

    // An item's cell in the bag on the trip.
    static GameObject BagCell(int itemId)
    {
        return Rec.bagWidget.grid.GetComponentsInChildren<WarehouseItemWidget>().First(w => w.item.id == itemId).gameObject;
    }

    // Exit, confirmed; the walk home runs on its own, unless someone at home is idle and the player has to start the hour.
    static void Leave()
    {
        Play.Run("call ExploreRecView.OnClickBagBtn", "wait 1", "call ExploreRecView.OnClickExit", "wait 1", "call PublicDialogView.OnClickConfirm", "wait 5");
        for (int s = 0; s < 40 && !Ex.isNone; s++)
        {
            if (Ex.isBack && GameManager.instance.isWait)
                Play.Run("call HomePageView.OnClickStartGame");
            Play.Run("wait 1");
        }
    }

    // Runs the hours, agreeing to every dialog, until the helper's task is taken on (9:00 of day 2).
    static void ToDay2()
    {
        for (int hour = 0; hour < 40 && !GameManager.instance.user.task.isProgressTask(1); hour++)
            Play.Run("call HomePageView.OnClickStartGame", "wait 6", "call CharaDialogView.OnClickConfirm", "call PublicDialogView.OnClickConfirm",
                "call LootItemView.OnClickBackButton", "wait 1");
    }

    [Fact]
    public void TripToARuinBringsTheLootHome()
    {
        NewGame();
        ChooseRuin(1);
        Assert.True(Play.Showing<ExploreInventorySelectView>());
        Pack(101);
        Assert.Equal(1, Ex.getItemCountById(101));
        Assert.Equal(9, Home.getItemCountById(101));

        Play.Run("call ExploreInventorySelectView.OnClick_Btn_Start", "wait 1", "call HomePageView.OnClickStartGame", "wait 5.5");
        Assert.Equal(0, Ex.cha.fairyActionController.outlineController.outlineRenderer[0].materials[0].color.a);   // the walker fades out on reaching the ruin
        Play.Run("wait " + (6 * Ex.data.moveTime + 3 - 5.5), "call PublicDialogView.OnClickConfirm", "wait 3");
        Assert.True(Ex.isExplore);
        Assert.True(Play.Showing<ExploreRecView>());
        Play.Run("call CharaDialogView.OnClickCancel", "wait 2", "call CharaDialogView.OnClickConfirm", "wait 5");   // the stranger's request, refused
        Search(0, 101, 3);
        Assert.Equal(4, Ex.getItemCountById(101));

        Leave();
        Assert.True(Play.Showing<LootItemView>());
        Assert.True(Ex.isNone);
        Assert.Equal(13, Home.getItemCountById(101));
        Play.Run("call LootItemView.OnClickBackButton", "wait 2");
        Assert.True(Play.Showing<HomePageView>());
    }

    [Fact]
    public void GoingOutRefusesWithoutACharacterAndHidesALockedRuin()
    {
        NewGame();
        Play.Run("call HomePageView.OnClick_Btn_GoOut", "wait 1");
        Assert.False(Play.Showing<MapView>());
        Assert.Contains("hint: " + GameDataManager.instance.chatDataDic[7017].task, Program.Run("screen"));

        Play.Run("tap NO_001", "wait 1", "call HomePageView.OnClick_Btn_GoOut", "wait 1");
        MapView map = UIController.instance.GetUI<MapView>();
        MapBtn hospital = map.btnsController.MapBtnDic[3];
        Assert.False(hospital.gameObject.activeSelf);      // no points before winter: the ruin is not on the map
        Assert.StartsWith("no showing object", Play.Run("tap MapBtn_3"));
        Play.Run("tap MapBtn_1", "wait 1");
        Assert.True(map.Btn_Go.GetComponent<BoxCollider>().enabled);
        Assert.False(map.UIL_UnlockWarning.gameObject.activeSelf);

        Play.Run("call MapView.OnClick_Go", "wait 1");
        Pack(101);
        Play.Run("call ExploreInventorySelectView.OnClick_Btn_Back", "wait 1");   // backing out puts the bag back home
        Assert.Empty(Ex.items);
        Assert.Equal(10, Home.getItemCountById(101));
        Assert.True(Play.Showing<MapView>());
    }

    [Fact]
    public void AFullBagTakesOnlyMoreOfWhatItHolds()
    {
        NewGame();
        ChooseRuin(1);
        foreach (int id in new[] { 101, 106, 119, 102, 103, 108 })
            Pack(id);
        Assert.Equal(Ex.maxBagCount, Ex.itemList.Count);
        Pack(111);                                          // a seventh kind: refused, it stays home
        Assert.Equal(0, Ex.getItemCountById(111));
        Assert.Equal(2, Home.getItemCountById(111));
        Pack(101);                                          // more wood stacks in its slot
        Assert.Equal(2, Ex.getItemCountById(101));

        Arrive();
        Play.Run("call CharaDialogView.OnClickCancel", "wait 2", "call CharaDialogView.OnClickConfirm", "wait 5");
        Search(0, 105, 1);                                  // the vegetables find no slot and stay in the chest
        Assert.Equal(0, Ex.getItemCountById(105));
        Assert.Equal(2, GameManager.instance.user.gitRuinesDic[1].rewards[1].rewards.First(r => r.itemId == 105).itemCount);
        Search(0, 101, 1);
        Assert.Equal(3, Ex.getItemCountById(101));
    }

    [Fact]
    public void AnAxePutOnFromAFullBagLeavesTheWornOneWhenItCannotComeOff()
    {
        NewGame();
        Character lee = GameManager.instance.user.LeadCha;
        lee.WearEquipmentDic[Equipment.EquipmentType.Weapon] = (Equipment)GameDataManager.instance.equipmentDic[406].GetCopy();
        ChooseRuin(1);
        foreach (int id in new[] { 101, 106, 119, 102, 103 })
            Pack(id);
        Ex.CreateItem(406, 1);                              // a second axe takes the bag's last slot
        Arrive();
        Play.Run("call CharaDialogView.OnClickCancel", "wait 2", "call CharaDialogView.OnClickConfirm", "wait 5", "call ExploreRecView.OnClickBagBtn", "wait 1");
        Host.Tap(BagCell(406));
        Play.Run("call ExploreBagWidget.OnClickUse");       // the worn axe finds no room in the bag
        Assert.NotNull(lee.Weapon);
        Assert.Equal(1, Ex.getItemCountById(406));
    }

    [Fact]
    public void ATradeWithoutTheItemIsRefusedAndWithItGoesThrough()
    {
        NewGame();
        ChooseRuin(2);
        Pack(106);                                          // one of the two it asks
        Arrive();
        Assert.Contains("Two raw meat", Program.Run("screen"));
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 2");
        Assert.Contains("You have no meat", Program.Run("screen"));
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 5");
        Assert.False(GameManager.instance.user.task.isCompleteTask(3));
        Assert.Equal(1, Ex.getItemCountById(106));
        Assert.Equal(0, Ex.getItemCountById(120));
        Leave();
        Assert.Equal(2, Home.getItemCountById(106));
        Texture ground = ExploreScene.instance.exploreBackGround.TextureFront.material.mainTexture;
        Play.Run("call LootItemView.OnClickBackButton", "wait 6");             // the hour of the walk home ends

        ChooseRuin(2);
        Pack(106);
        Pack(106);
        Arrive();
        Assert.True(ground == null);                        // the first trip's ground texture is let go
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 2");
        Assert.Contains("A fair trade", Program.Run("screen"));
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 5");
        Assert.True(GameManager.instance.user.task.isCompleteTask(3));
        Assert.Equal(0, Ex.getItemCountById(106));
        Assert.Equal(1, Ex.getItemCountById(120));
        Leave();
        Assert.Equal(2, Home.getItemCountById(120));
    }

    [Fact]
    public void AStrangerAskedForVegetablesJoinsWhenTheyAreBrought()
    {
        NewGame();
        ChooseRuin(1);
        Arrive();
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 2", "call CharaDialogView.OnClickClue", "wait 1");   // Help; the thanks show a picture
        Assert.True(Play.Showing<ShowClueView>());
        Play.Run("call ShowClueView.OnClickClose", "wait 1", "call CharaDialogView.OnClickConfirm", "wait 5");
        Assert.True(GameManager.instance.user.task.isProgressTask(2));
        Leave();
        Play.Run("call LootItemView.OnClickBackButton", "wait 6");             // the hour of the walk home ends
        Play.Run("call HomePageView.OnClick_NotebookButton", "wait 1", "tap myOpenImageBtn", "wait 1");   // the diary keeps it
        Assert.True(Play.Showing<ShowClueView>());
        Play.Run("call ShowClueView.OnClickClose", "wait 1", "call NoteView.CloseBtnClick", "wait 2");

        ChooseRuin(1);
        Pack(105);
        Pack(105);
        Arrive();
        Assert.Contains("Can I come with you?", Program.Run("screen"));
        Assert.True(GameManager.instance.user.task.isCompleteTask(2));
        Assert.Equal(0, Ex.getItemCountById(105));
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 2", "call CharaDialogView.OnClickConfirm", "wait 5");   // Join
        Assert.Equal(2, GameManager.instance.user.chas.Count);
        Assert.Equal(2, Ex.getItemCountById(106));
    }

    [Fact]
    public void TheHelpersTaskAt9IsDoneWhenATripEndsWithEnoughAtHome()
    {
        NewGame();
        TaskManager tasks = GameManager.instance.user.task;
        ToDay2();
        Assert.Equal(2, GameManager.instance.user.currentDay);                  // offered at 9:00 from day 2 on
        Assert.Equal(9, GameManager.instance.user.currentHour);
        int scrap = Home.getItemCountById(102);

        ChooseRuin(1);
        Arrive();
        Play.Run("call CharaDialogView.OnClickCancel", "wait 2", "call CharaDialogView.OnClickConfirm", "wait 5");
        Leave();
        Assert.Contains("You brought the wood.", Program.Run("screen"));
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 1");
        Assert.True(tasks.isCompleteTask(1));
        Assert.Equal(scrap + 2, Home.getItemCountById(102));
    }

    // On the way to the gas station (the dog roams it from day 2), up to the wild dog's fight.
    static void MeetTheDog()
    {
        NewGame();
        ToDay2();
        ChooseRuin(2);
        Arrive();
        Play.Run("call CharaDialogView.OnClickCancel", "wait 2", "call CharaDialogView.OnClickConfirm");   // the trader, turned down
        for (int s = 0; s < 40 && !Program.Run("screen").Contains("A wild dog blocks the way."); s += 2)
            Play.Run("wait 2");
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 1");
        Assert.True(Ex.isBattle);
    }

    [Fact]
    public void AWildDogOnTheWayIsFledAndTheTripEnds()
    {
        MeetTheDog();
        int mood = Ex.cha.mood;
        Play.Run("call ExploreRecView.OnClickEscapeBtn");
        for (int s = 0; s < 20 && Ex.isBattle; s++)
            Play.Run("wait 1");
        Assert.True(Ex.isBack);
        Assert.True(Ex.cha.mood <= mood - 10);
    }

    [Fact]
    public void AFightWithTheWildDogOverOffersNoEscape()
    {
        MeetTheDog();
        for (int s = 0; s < 60 && Ex.isBattle; s++)
            Play.Run("wait 1");
        Assert.False(Ex.isBack);
        Assert.StartsWith("refused", Play.Run("call ExploreRecView.OnClickEscapeBtn"));
    }

    [Fact]
    public void WhatIsEatenOrDroppedOnTheWayDoesNotComeHome()
    {
        NewGame();
        ChooseRuin(1);
        Pack(119);
        Pack(102);
        Arrive();
        Play.Run("call CharaDialogView.OnClickCancel", "wait 2", "call CharaDialogView.OnClickConfirm", "wait 5", "call ExploreRecView.OnClickBagBtn", "wait 1");
        int hungry = Ex.cha.hungry;
        Host.Tap(BagCell(119));
        Play.Run("call ExploreBagWidget.OnClickUse");       // the soup is eaten
        Assert.True(Ex.cha.hungry > hungry);
        Host.Tap(BagCell(102));
        Rec.bagWidget.OnClickDiscard();                     // the scrap is dropped
        Assert.Empty(Ex.items);

        Leave();
        Assert.False(Play.Showing<LootItemView>());
        Assert.Equal(1, Home.getItemCountById(119));
        Assert.Equal(2, Home.getItemCountById(102));
    }

    [Fact]
    public void ARaiderMetWhileHelpingTheStrangerIsRunFrom()
    {
        NewGame();
        ChooseRuin(1);
        Arrive();
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 2", "call CharaDialogView.OnClickConfirm", "wait 5");   // Help
        Leave();
        Play.Run("wait 6");

        ChooseRuin(1);
        Arrive();
        Assert.Contains("Still hungry.", Program.Run("screen"));
        Play.Run("call CharaDialogView.OnClickConfirm");
        for (int s = 0; s < 40 && !Program.Run("screen").Contains("Hand over your bag!"); s += 2)
            Play.Run("wait 2");
        Assert.Equal("CharaDialogView is greyed (its colliders are off)", Play.Run("tap CharaDialogView"));   // a choice is offered
        Play.Run("call CharaDialogView.OnClickCancel", "wait 1");                        // Run
        Assert.False(Ex.isBattle);
        Assert.True(Ex.isBack);

        Play.Run("wait 10", "call HomePageView.OnClickStartGame", "wait 10");           // home; the next trip's points open
        ChooseRuin(1);
        Arrive();
        Play.Run("call CharaDialogView.OnClickConfirm", "wait 5");
        Search(0, 101, 1);
        Assert.Equal(1, Ex.getItemCountById(101));
    }
}
