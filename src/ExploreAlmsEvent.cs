/*
 * Runs an exploration encounter in which a fairy asks for an item and the player either hands it
 * over or refuses. The constructor pauses exploration and marks an event as running. OnStartEvent
 * parses the event parameters, idles the player's character and places the fairy at the enemy
 * start point. JoinChaMoveToChat then moves the player's character into place, walks the fairy in
 * and plays its chat lines before Alms shows the request with confirm and cancel buttons. OnSure
 * and OnCancel pick the matching reply chat, and every path ends with JoinChaCancel walking the
 * fairy back out and calling OnEndEvent.
 */
#pragma warning disable 0414

using System.Linq;
using UnityEngine;
public class ExploreAlmsEvent : ExploreLogicEvent
{
    Fairy pyFairy;
    int almsSuccess;
    int almsCancel;
    int almsFail;
    Item aimItem;

    public ExploreAlmsEvent(ExploreEventData data) : base(data)
    {
        exploreController.PauseExplore();
        exploreController.isEventing = true;
    }

    public override void OnStartEvent()
    {
        // eventPars holds '#'-separated fields: a comma list of chat ids, an item parameter, then
        // three ints used as chat keys for success, cancel and fail; fewer than five fields or a
        // non-numeric entry throws here.
        var strs = data.eventPars.Split('#');
        chatList = strs[0].Split(',').Select(int.Parse).ToList();
        aimItem = Item.GetItemByParameter(strs[1]);
        almsSuccess = int.Parse(strs[2]);
        almsCancel = int.Parse(strs[3]);
        almsFail = int.Parse(strs[4]);

        cha.actionController.StartIdle();

        pyFairy = LoadFairy(data.enemyId);
        pyFairy.fairyActionController.StartIdle();
        pyFairy.fairyActionController.transform.parent = cha.actionController.transform.parent;
        pyFairy.fairyActionController.gameObject.transform.localPosition = scene.enemyInitPos;
        pyFairy.fairyActionController.SetChaAlpha(1);

        JoinChaMoveToChat();
    }

    void JoinChaMoveToChat()
    {
        // Each step starts only in the previous move's callback, so the chat never begins before
        // both characters have arrived.
        MoveToPosition(cha.fairyActionController, scene.playBasePos, () => {

            cha.fairyActionController.ChangeDirection("r");

            WalkToPosition(pyFairy.fairyActionController, scene.enemyBasePos, () => {
            
                WhileShowFairyChat(pyFairy, chatList, Alms);
            });
        });               
    }

    void Alms()
    {
        string chat = string.Format(Common.L("ExploreAlmsEvent_1"), aimItem.name, aimItem.amount);
        view.SetChat(chat, null);
        view.SetBtnInfo(OnSure, Common.L("ExploreAlmsEvent_2"), OnCancel, Common.L("ExploreAlmsEvent_3"));
    }

    void JoinChaCancel()
    {
        WalkToPosition(pyFairy.fairyActionController, scene.enemyInitPos, () => {
            OnEndEvent();
        });
    }

    void PYSuccess()
    {
        exploreController.RemoveItem(aimItem.id, aimItem.amount);
        view.bagWidget.RefreshBag();

        EventComplete();

    }
    void RewardGift()
    {
        LootData lootData = new LootData();
        lootData.itemId = data.eventSuccessReward.lootItemId;
        lootData.itemCount = data.eventSuccessReward.lootItemCount;
        exploreController.WillPickLootData(lootData);
    }

    public override void OnSure()
    {

        // Both the key check and the count check must pass; holding exactly the asked amount, such
        // as 3 of 3, counts as success.
        if (exploreController.items.ContainsKey(aimItem.id) && exploreController.getItemCountById(aimItem.id) >= aimItem.amount)
        {
            // Items are removed and the bag refreshed before the success chat plays.
            PYSuccess();
            ShowChaChat(pyFairy, GetChat(almsSuccess), () =>
            {
                // A lootItemId of 0 means no reward.
                if (data.eventSuccessReward.lootItemId != 0)
                {
                    RewardGift();
                }
                JoinChaCancel();
            });
        }
        else
        {
            ShowChaChat(pyFairy, GetChat(almsFail), JoinChaCancel);
        }
    }
    public override void OnCancel()
    {
        ShowChaChat(pyFairy, GetChat(almsCancel), JoinChaCancel);
    }
}
