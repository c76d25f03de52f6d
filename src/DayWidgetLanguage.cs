/*
 * On Start, switches the "Icon" child to the English day sprite and moves it and the "Day" child
 * to fixed offsets. Both children must exist.
 */
using UnityEngine;

public class DayWidgetLanguage : MonoBehaviour
{
    void Start()
    {
        var dayImage = transform.Find("Icon").GetComponent<UISprite>();
        dayImage.spriteName = "UI_MainUI_TimeGroup_Day_en";
        dayImage.transform.localScale = Vector3.one;
        dayImage.transform.localPosition = new Vector3(-15f, 0, 0);

        var dayNumber = transform.Find("Day");
        dayNumber.localPosition = new Vector3(77f, 0, 0);
    }
}
