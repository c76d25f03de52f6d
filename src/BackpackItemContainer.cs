/*
 * Shows a character panel for a backpack screen: a grid of character head icons, the chosen
 * character's name and speech, and three equipment slots for weapon, armor and bag. SetData must
 * run first. It stores the character list and the click callbacks, and OnUpdateItem later binds
 * these to each head widget. SetCharacter then fills the labels and slots. The page lock from
 * SetEquipmentLock is kept in a field so ResetEquipmentWidgets can apply it again whenever the
 * character changes.
 */
using UnityEngine;

using System.Collections.Generic;


using System;
using UnityEngine.SceneManagement;

public class BackpackItemContainer : MonoBehaviour
{
    public UILabel characterNameLabel;
    public UILabel characterDescriptionLabel;

    public UISprite workRamainingTimeSprite;

    public UILabel workRamainingTimeLabel;

    public InventoryItemWidget weaponEquipmentWidget;
    public InventoryItemWidget armorEquipmentWidget;
    public InventoryItemWidget bagEquipmentWidget;
    public GameObject characterIconParentGO;

    public ItemContainer itemContainer;
    public UILabel lblBagCount;

    /// <summary>
    /// Filled by SetData. OnUpdateItem reads it by index, so it must hold at least as many entries
    /// as the container count.
    /// </summary>
    List<Character> characterList;

    System.Action<InventoryItemWidget> onClickEquipment;
    System.Action<CharacterHeadItemWidget> onClickCharacter;

    /// <summary>
    /// Page-wide lock remembered from SetEquipmentLock; ResetEquipmentWidgets ORs it with each
    /// slot's job requirement.
    /// </summary>
    bool isEquipmentLocked = false;

    public void SetData(List<Character> characters, System.Action<CharacterHeadItemWidget> onClickCharacter, System.Action<InventoryItemWidget> onClickEquipment) {
        characterList = characters;

        this.onClickCharacter = onClickCharacter;
        this.onClickEquipment = onClickEquipment;

        // The container is built once and later calls only change its count. A second list of 3
        // characters after a first list of 5 reuses the same container with count 3.
        if (itemContainer == null) {
            itemContainer = new ItemContainer (characterIconParentGO, "Prefab/UI/Widget/CharacterHeadItemWidget", characterList.Count, OnUpdateItem, 4);
            itemContainer.SetSize (105,105);
        } else {
            itemContainer.count = characterList.Count;
        }
        itemContainer.ExcuteContainer ();

        // Equipment slots never show a stack count.
        weaponEquipmentWidget.isHideItemCount = true;
        armorEquipmentWidget.isHideItemCount = true;
        bagEquipmentWidget.isHideItemCount = true;
    }

    public void SetCharacter(Character character, InventoryView.InventoryTab currentTab)
    {
        characterNameLabel.text = string.Format("{0}", character.chaData.fullName);//姓名
        characterDescriptionLabel.text = character.chaData.speech;//信息
        weaponEquipmentWidget.SetData(character.WearEquipmentDic[Equipment.EquipmentType.Weapon], onClickEquipment);
        armorEquipmentWidget.SetData(character.WearEquipmentDic[Equipment.EquipmentType.Armor], onClickEquipment);
        bagEquipmentWidget.SetData(character.WearEquipmentDic[Equipment.EquipmentType.Bag], onClickEquipment);
        // The slots get their new data first, then deselection and locks are applied again for the
        // new character.
        ResetEquipmentWidgets(character);
        lblBagCount.text = character.maxBagCount.ToString();
    }

    public void SetEquipmentLock(bool isPageLock, Character currentCha)
    {
        isEquipmentLocked = isPageLock;
        // A slot locks when the page is locked or when jobNeedEqu reports true for that slot type.
        // With the page unlocked and only Weapon reported, just the weapon slot is locked.
        weaponEquipmentWidget.SetLock(isEquipmentLocked || currentCha.jobNeedEqu(Equipment.EquipmentType.Weapon));
        armorEquipmentWidget.SetLock(isEquipmentLocked || currentCha.jobNeedEqu(Equipment.EquipmentType.Armor));
        bagEquipmentWidget.SetLock(isEquipmentLocked || currentCha.jobNeedEqu(Equipment.EquipmentType.Bag));
    }

    public void RefreshEquipmentBuide(Character cha, InventoryView.InventoryTab tab)
    {
        // Only the weapon and armor slots get their icon refreshed; the bag slot is left as it is.
        weaponEquipmentWidget.RefreshBuideIcon(cha, tab);
        armorEquipmentWidget.RefreshBuideIcon(cha, tab);
    }

    public void HideChaEquIcon()
    {
        weaponEquipmentWidget.OnDeselected();
        armorEquipmentWidget.OnDeselected();
        bagEquipmentWidget.OnDeselected();
    }

    public void ResetEquipmentWidgets(Character currentCha)
    {
        weaponEquipmentWidget.OnDeselected();
        armorEquipmentWidget.OnDeselected();
        bagEquipmentWidget.OnDeselected();
        weaponEquipmentWidget.SetLock(isEquipmentLocked || currentCha.jobNeedEqu(Equipment.EquipmentType.Weapon));
        armorEquipmentWidget.SetLock(isEquipmentLocked || currentCha.jobNeedEqu(Equipment.EquipmentType.Armor));
        bagEquipmentWidget.SetLock(isEquipmentLocked || currentCha.jobNeedEqu(Equipment.EquipmentType.Bag));
    }

    public void ResetHeadIcons()
    {
        // Needs itemContainer to exist, set by SetData or in the inspector. Every spawned head
        // widget is unselected.
        itemContainer.listObj.ForEach (go => {
            CharacterHeadItemWidget item = go.GetComponent<CharacterHeadItemWidget>();
            item.SetSelected(false);
        });
    }

    private void OnUpdateItem(int index , GameObject go) {
        CharacterHeadItemWidget item = go.GetComponent<CharacterHeadItemWidget>();
        // Each head widget gets the character at its own index plus the shared click callback.
        item.SetData (characterList[index]);
        item.onClick = onClickCharacter;
    }
}
