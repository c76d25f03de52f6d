/*
 * Shows a short string of digits and symbols on a row of up to five sprites. posDic maps keys 1–5
 * to the sprite fields. It is filled lazily by SetNumber(string), SetDepth and SetColor, while
 * Snap reads it without filling it, so one of those must run first. SetNumber records how many
 * slots the text uses, and Snap lays out only those slots, left to right.
 */
using System.Collections.Generic;
using UnityEngine;


public class NumberGroupWidget : MonoBehaviour
{
    public UISprite pos_1;
    public UISprite pos_2;
    public UISprite pos_3;
    public UISprite pos_4;
    public UISprite pos_5;

    /// <summary>
    /// SetNumber writes this count, and Snap reads it to decide how many slots to place.
    /// </summary>
    public int requiredPositionCount = 0;

    public Dictionary<int, UISprite> posDic = new Dictionary<int, UISprite>();

    public void SetInitBuffer(float initLocalPositionX, float initBuffer)
    {
        gameObject.transform.localPosition = new Vector3(initLocalPositionX + initBuffer, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
    }

    public Dictionary<int, UISprite> GetSpriteDic()
    {
        Dictionary<int, UISprite> dic = new Dictionary<int, UISprite>();
        // Keys 1 to 5 follow the field order. Fields left null are skipped by every loop.
        dic.Add(1, pos_1);
        dic.Add(2, pos_2);
        dic.Add(3, pos_3);
        dic.Add(4, pos_4);
        dic.Add(5, pos_5);

        return dic;
    }

    void Init()
    {
        posDic = GetSpriteDic();
    }

    public void SetDepth(int depth = 20)
    {
        if (posDic.Count < 1)
        {
            Init();
        }

        for (int index = 1; index <= 5; index++)
        {
            if (posDic[index] != null)
            {
                posDic[index].depth = depth;
            }
        }
    }
    public void SetNumber(int num, int padLeft = 2)
    {
        requiredPositionCount = 0;

        // Values below 100 are padded to two digits, so 7 becomes "07". Larger values log an error
        // and leave the sprites as they were, but the count has already been reset to 0, so a
        // following Snap places nothing.
        if (num < 100)
        {
            string numString = num.ToString().PadLeft(2, '0');
            SetNumber(numString);
        }
        else
        {
            //超過兩個字的部分，目前拉霸沒辦法支援
            Debug.LogError("NumberGroupWidget do not support > 100");
        }
    }

    public void SetNumber(string numString)
    {
        if (posDic.Count < 1)
        {
            Init();
        }

        char[] chars = numString.ToCharArray();
        // The count is the full text length, but the loop stops at slot 5, so any further
        // characters are not shown.
        requiredPositionCount = chars.Length;

        for (int index = 1; index <= 5; index++)
        {
            if (posDic[index] != null)
            {
                if (index <= requiredPositionCount)
                {
                    var character = chars[index - 1].ToString();
                    // ':' maps to the time symbol, an apostrophe to the comma sprite and 'C' to
                    // its own sprite. Any other character is appended to the number sprite prefix,
                    // so '7' gives "UI_MainUI_TimeGroup_Num_7".
                    if (character == ":")
                    {
                        posDic[index].spriteName = "UI_MainUI_TimeGroup_TimeSymbol";
                    }
                    else if (character == "'")
                    {
                        posDic[index].spriteName = "UI_MainUI_TimeGroup_Num_comma";
                    }
                    else if (character == "C")
                    {
                        posDic[index].spriteName = "UI_MainUI_C";
                    }
                    else
                    {
                        posDic[index].spriteName = "UI_MainUI_TimeGroup_Num_" + character;
                    }
                    if (posDic[index].gameObject.activeSelf == false)
                        posDic[index].gameObject.SetActive(true);
                }
                else
                {
                    // Unused slots are blanked and deactivated. The activeSelf checks skip
                    // SetActive when the state already matches.
                    posDic[index].spriteName = string.Empty;
                    if (posDic[index].gameObject.activeSelf == true)
                        posDic[index].gameObject.SetActive(false);
                }
            }
        }
    }

    public float Snap(float initBuffer = 0)
    {
        float lastXLocalPosition = 0;
        for (int index = 1; index <= 5; index++)
        {
            if ((posDic[index] != null) && (index <= requiredPositionCount))
            {
                posDic[index].leftAnchor.absolute = -4;
                // The sprite is resized to its pixel size before its width is used for spacing.
                posDic[index].MakePixelPerfect();
                if (index > 1)
                {
                    // Each slot is placed just after the previous one: x = previous x + previous
                    // half width + own half width - 2.5. For example, a previous slot at 0 with
                    // width 20 and a current width of 10 give 12.5, and the returned right edge is
                    // 17.5. With a single slot the method returns 0.
                    var beforeHalfWidth = posDic[index - 1].localSize.x / 2;
                    var currentHalfWidth = posDic[index].localSize.x / 2;
                    var buffer = -2.5f;
                    posDic[index].gameObject.transform.localPosition =
                        new Vector3(posDic[index - 1].gameObject.transform.localPosition.x +
                            beforeHalfWidth + currentHalfWidth + buffer, posDic[index].gameObject.transform.localPosition.y,
                        posDic[index].gameObject.transform.localPosition.z);

                    lastXLocalPosition = posDic[index].gameObject.transform.localPosition.x + currentHalfWidth;
                }
                else
                {
                    // The first slot moves by initBuffer relative to its current x, so repeated
                    // Snaps with a non-zero buffer add up.
                    posDic[index].gameObject.transform.localPosition =
                        new Vector3(posDic[index].gameObject.transform.localPosition.x + initBuffer, posDic[index].gameObject.transform.localPosition.y,
                        posDic[index].gameObject.transform.localPosition.z);
                }
            }
        }

        return lastXLocalPosition;
    }

    public void SetColor(Color targetColor)
    {
        if (posDic.Count < 1)
        {
            Init();
        }

        for (int index = 1; index <= 5; index++)
        {
            if (posDic[index] != null)
            {
                posDic[index].color = targetColor;
            }
        }
    }
}
