/*
 * Checks that a resource server URL answers within about five seconds and reports the result once
 * through a callback. CheckResServerNetWorkReady locks the camera, shows LoadingView and starts
 * PingConnect. The coroutine unlocks the camera both on timeout and on completion.
 */
using UnityEngine;
using System.Collections;

public class CheckNetwork : MonoBehaviour {
    private static CheckNetwork _instance;
    /// <summary>
    /// Created on first access as a new GameObject named "[CheckNetwork]".
    /// </summary>
    public static CheckNetwork instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject CheckNetworkManage = new GameObject("[CheckNetwork]");
                _instance = CheckNetworkManage.AddComponent<CheckNetwork>();
            }
            return _instance;
        }
    }
    
    System.Action<bool>  callBack;
    Coroutine pingCoroutine;

    public void CheckResServerNetWorkReady(System.Action<bool> callBack)
    {
        CameraController.isLock = true;
        this.callBack = callBack;
        UIController.instance.Show<LoadingView>();
        // A new check stops any running ping, so only the latest callback gets an answer.
        if (pingCoroutine != null)
            StopCoroutine(pingCoroutine);
        pingCoroutine = StartCoroutine(PingConnect());
    }
    IEnumerator PingConnect()
    {
        string ResServerIP = "www.resserver.example";
        using WWW ping = new WWW(ResServerIP);
        int nTime = 0;
        while (!ping.isDone)
        {
            yield return new WaitForSeconds(0.1f);
            // This is checked after each 0.1 s wait, with nTime counting the waits. It first
            // exceeds 50 on the 52nd wait, so the timeout reports false after about 5.2 s.
            if (nTime > 50)
            {
                nTime = 0;
                CameraController.isLock = false;
                if (callBack != null)
                {
                    callBack(false);
                }
                yield break;
            }
            else
            {
                nTime += 1;
            }
        }
        // isDone is also true on a request error, so only a ping that ends without one counts as ready.
        if (ping.isDone)
        {
            CameraController.isLock = false;
            if (callBack != null)
            {
                callBack(string.IsNullOrEmpty(ping.error));
            }
        }
    }
}
