/*
 * Shows one item as a selectable icon. SetData stores the item and sets the icon, and
 * SetBackground picks the background. ChangeChooseState shows both at full size when chosen and at
 * 0.8 otherwise. A click plays a sound and passes this widget and 1 to OnChoose.
 */
using UnityEngine;
using System;

public class DeskCreateUISmallpartWidget : MonoBehaviour
{
    public UISprite bigIcon;
    public UISprite bigBg;

    public Action<DeskCreateUISmallpartWidget, int> OnChoose;

    public Item item;

    public void SetData(Item item, DeskCreateView view)
    {
        this.item = item;
        this.bigIcon.spriteName = item.Icon();
        // rewardCount is raised by one on this widget's copy of item 101 while the chosen character
        // has equipment 427.
        if (item.id == 101 && GameManager.instance.chooseCha.HasEquipment(427))
        {
            item.rewardCount++;
        }
    }

    public void SetBackground(int index)
    {
        // The background sprite is named by the index as text, so index 2 selects sprite "2".
        this.bigBg.spriteName = index.ToString();
    }

    public void ChangeChooseState(bool isChosen)
    {
        if (isChosen)
        {
            this.bigIcon.transform.localScale = Vector3.one;
            this.bigBg.transform.localScale = Vector3.one;
        }
        else
        {
            this.bigIcon.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            this.bigBg.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
    }

    void OnClick()
    {
        AudioManager.PlaySFX(SoundID.UI_select_c);

        if (OnChoose != null)
        {
            OnChoose(this, 1);
        }
    }
}
