/*
 * One head icon in a list that shows either a Character or a PurchaseItem. Each SetData overload
 * clears the other field, so SetIcon can tell which sprite suffix to use. A click passes the
 * widget itself to onClick. The coming-soon flag swaps the icon and lock sprites.
 */
using UnityEngine;
using System;

public class CharacterHeadItemWidget : MonoBehaviour
{
    /// <summary>
    /// The icon image.
    /// 顯示角色圖示的Image
    /// </summary>
    public UISprite iconImage;
    /// <summary>
    /// The lock image.
    /// 未解鎖角色Icon上，顯示鎖頭圖案的Image
    /// </summary>
    public UISprite lockImage;
    /// <summary>
    /// The selected image.
    /// 已經被選中的該角色Icon上，顯示外框的Image
    /// </summary>
    public UISprite selectedImage;
    /// <summary>
    /// 當Icon被按下，回傳該物件以利取用
    /// </summary>
    public Action<CharacterHeadItemWidget> onClick;

    public PurchaseItem purchaseItem;

    public Character character;

    bool _isCommingSoonTip = false;
    public bool isCommingSoonTip
    {
        get
        {
            return _isCommingSoonTip;
        }
        set
        {
            // Setting true replaces the icon with the coming-soon sprite and removes the lock's
            // rotation. Setting false restores the lock sprite tilted 45 degrees but leaves the
            // icon unchanged. MakePixelPerfect then resizes the lock to fit whichever sprite is
            // set.
            _isCommingSoonTip = value;
            if (value)
            {
                iconImage.spriteName = "comingsoonIcon";
                lockImage.spriteName = "why";
                lockImage.transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                lockImage.spriteName = "UI_lock";
                lockImage.transform.localEulerAngles = new Vector3(0, 0, 45f);
            }
            lockImage.MakePixelPerfect();
        }
    }

    public void SetData(Character character)
    {
        this.character = character;
        this.purchaseItem = null;
        // The id is padded to three digits, so id 7 gives "NO_007", and SetIcon turns that into
        // "NO_007_1".
        this.SetIcon(string.Format("NO_{0:000}", this.character.id));
        this.SetLock(false);
        this.SetSelected(false);
    }

    public void SetData(PurchaseItem purchaseItem)
    {
        this.character = null;
        this.purchaseItem = purchaseItem;
        // Unlike the character overload, this one leaves the selection frame as it was.
        this.SetIcon(this.purchaseItem.itemIcon);
        this.SetLock(!this.purchaseItem.isOwned);
    }

    public void SetIcon(string spriteName)
    {
        // Characters always get suffix "_1". Purchase items get "_1" when owned and "_0" when not.
        // If neither field is set, the sprite stays unchanged, which is why SetData assigns the
        // field before calling this.
        if (this.character != null)
        {
            this.iconImage.spriteName = string.Format("{0}_1", spriteName);
        }
        else if (this.purchaseItem != null)
        {
            this.iconImage.spriteName = string.Format("{0}_{1}", spriteName, this.purchaseItem.isOwned ? 1 : 0);
        }
    }

    public void SetSelected(bool isSelected)
    {
        this.selectedImage.enabled = isSelected;
    }

    public void SetLock(bool isLocked)
    {
        this.lockImage.enabled = isLocked;
    }

    public void OnClickHead()
    {
        if (this.onClick != null)
        {
            this.onClick(this);
        }
    }
}
