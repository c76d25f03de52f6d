/*
 * Bridges to Java methods on the current Android activity: one asks whether the storage-permission
 * prompt should be shown, and the other opens it with text chosen by system language. Both get the
 * activity from UnityPlayer's static currentActivity and call methods by name. The activity class
 * must therefore define isShowPermission and ShowRequestPermission.
 */
using UnityEngine;

public static class PermissionManager
{
    public static bool isShowPermission()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        bool isshow = jo.Call<bool>("isShowPermission");
        Debug.Log("Call com.unity3d.player.UnityPlaye.getSystemVersinon " + isshow);

        return isshow;
    }

    public static void ShowPermissionDialog()
    {
        string body;
        string settings, cancel;
        // Chinese and ChineseSimplified get simplified text, ChineseTraditional gets traditional
        // text, and every other language gets English.
        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            body = "\"29天\"需要您的外部存储权限@#假如游戏安装在外部存储系统，我们需要读取您的外部存储权限，用来读取“29天”的游戏资源";
            settings = "前往设置";
            cancel = "取消";
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            body = "“29 Days”需要您的外部存儲權限@#假如遊戲安裝在外部存儲系統，我們需要讀取您的外部存儲權限，用來讀取“29 Days”的遊戲資源";
            settings = "前往設置";
            cancel = "取消";
        }
        else
        {
            body = " \"29 Days\"Would Like to Use Your  Read External Storage Permissions@#This allows to  read \"29 Days\" game resources in your  read external storage permissions cause  \"29 Days\" may be  installed on your external storage.";
            settings = "Seetings";
            cancel = "Cancel";

        }
        Debug.Log("Call com.unity3d.player.UnityPlaye.ShowRequestPermission");
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // The three strings are passed in order: body, settings button label, cancel button label.
        jo.Call("ShowRequestPermission", body, settings, cancel);
    }
}
