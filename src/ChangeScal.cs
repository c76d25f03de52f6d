/*
 * Scales every direct child of this object by a factor that compares the screen to a 1136x640
 * reference. The factor lives in static fields that Init must fill before Start runs; while it is
 * zero, Start leaves the children unchanged.
 */
using UnityEngine;
using System;

public class ChangeScal:MonoBehaviour{


	static float baseWidth = 1136;

    static float baseHeight = 640;

    public bool enlarge = true;

    public static float changeScal;

    public static float screenRatio;

    public static void Init() {
        changeScal = ChangeScalRatio();
        screenRatio = ScreenRatio();
    }

    /// <summary>
    /// 获取画面缩放比例
    /// </summary>
    public static float ChangeScalRatio()
    {
        float currentScreenWidth = Screen.width;
        float currentScreenheight = Screen.height;
        float widthRatio = currentScreenWidth / baseWidth;
        float heightRatio = currentScreenheight / baseHeight;
        // The smaller ratio keeps content inside both axes: 2048x1536 gives min(1.80, 2.4) = 1.80.
        return Math.Min(widthRatio,heightRatio);
    }

    /// <summary>
    /// 获取真实屏幕比例 宽/高
    /// </summary>
    public static float ScreenRatio() {
        float currentScreenWidth = Screen.width;
        float currentScreenheight = Screen.height;
        float ratio = currentScreenWidth/currentScreenheight;
        // Truncates to two decimals, so 1.7777 becomes 1.77.
        ratio = (int)(ratio * 100)/100.0f;
        return ratio;
    }

	// Use this for initialization
	void Start () {
        // Narrow screens below 1.6, such as 4:3 at 1.33, get an extra 10% when enlarge is set.
        bool isRatioCutout = enlarge && screenRatio < 1.6f;
        if (changeScal != 0) {

            foreach (Transform tr in this.transform)
            {
                tr.localScale = tr.localScale * (isRatioCutout ? changeScal * 1.1f : changeScal); 
            }
        }
	}
	

}
