/*
 * Shows an item's icon and name, or hides itself when given null.
 */
using UnityEngine;

public class ShowItemWidget : MonoBehaviour
{
    public UISprite sprite;
    public UILabel label;

    public void SetData(Item item)
    {
        if (item == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        sprite.spriteName = item.Icon();
        label.text = item.name;
    }
}
