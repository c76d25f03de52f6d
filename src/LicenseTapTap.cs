/*
 * Decides whether this install is authorized. The Windows and macOS editors always pass, and so
 * does a flag already stored in PlayerPrefs. Otherwise the current Android activity is asked to
 * start a check, and its answer arrives through ReceiveMessage; there "1" authorizes and is
 * stored, so later launches skip the check.
 */
using UnityEngine;

using System.Text;
using System;

public class LicenseTapTap : LicenseBase
{
    private const string tapTapKey = "TapTapAuthorizedKey";
    
    public LicenseTapTap()
    {
    }
    
    public override void GetLicense(object obj)
    {

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            isAuthorized = true;
            return;
        }

        if (PlayerPrefs.HasKey(tapTapKey))
        {
            isAuthorized = true;
            return;
        }

        AndroidJavaClass _javaclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject _activity = _javaclass.GetStatic<AndroidJavaObject>("currentActivity");
        _activity.Call("InitTapTap");

    }

    public override void ReceiveMessage(string msg)
    {
        // A stored value overrides the incoming message.
        if(PlayerPrefs.HasKey(tapTapKey))
            msg = PlayerPrefs.GetString(tapTapKey);
        if (msg.Equals("1"))
        {
            isAuthorized = true;
            PlayerPrefs.SetString(tapTapKey,"1");
        }
        else
        {
            isAuthorized = false;
        }
    }
}
