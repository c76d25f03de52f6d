/*
 * Shows an item icon with a count label, either inventory count over required count or the count
 * alone when isResolve is set. The text takes MainUI.disableColor when isWarning is on and the
 * inventory holds fewer than count.
 */
using UnityEngine;

public class NumberItemWidget : MonoBehaviour
{
    public UISprite sprite;

    public UILabel label;

    public bool isWarning = true;
    
    public void SetData(Item item, int count = 1, bool isResolve = false)
    {
        if (item == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        sprite.spriteName = item.Icon();
        string color = string.Empty;
        if (!isWarning || GameManager.instance.inventory.getItemCountById(item.id) >= count)
        {
            color = "[353C53FF]";
        }
        else
        {
            color = MainUI.disableColor;
        }
        if (isResolve)
        {
            label.text = color + count + "[-]";
        }
        else
        {
            // Holding 2 with 5 needed shows "2" in the disable colour, then "/5".
            label.text = color + GameManager.instance.inventory.getItemCountById(item.id) + "[-][353C53FF]/" + count + "[-]";
        }
    }
}
