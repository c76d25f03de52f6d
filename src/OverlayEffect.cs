/*
 * Shows one of two full-screen overlay textures, ice or blood, fading it to a requested alpha and
 * then pulsing it. ShowIce and ShowBlood turn off the other texture, activate their own and hand
 * off to TweenAlpha, which sets isShowingOverlayEffect. HideAll clears that flag and deactivates
 * both textures. Other code reaches the component through the static instance.
 */
using System.Collections;
using UnityEngine;

public class OverlayEffect : MonoBehaviour
{
    /// <summary>
    /// Stays null until Awake runs, and a later Awake replaces it.
    /// </summary>
    private static OverlayEffect _instance = null;
    public static OverlayEffect instance
    {
        get
        {
            return _instance;
        }
    }
    private void Awake()
    {
        _instance = this;
    }
    public bool isShowingOverlayEffect = false;
    public UITexture iceTexture;
    public UITexture bloodTexture;
    public void ShowIce(float alpha)
    {
        if (bloodTexture.gameObject.activeSelf)
            bloodTexture.gameObject.SetActive(false);

        iceTexture.gameObject.SetActive(true);
        TweenAlpha(iceTexture, alpha);
    }
    public void ShowBlood(float alpha)
    {
        if (iceTexture.gameObject.activeSelf)
            iceTexture.gameObject.SetActive(false);

        bloodTexture.gameObject.SetActive(true);
        TweenAlpha(bloodTexture, alpha);
    }
    public void HideAll()
    {
        isShowingOverlayEffect = false;

        if (bloodTexture.gameObject.activeSelf)
            bloodTexture.gameObject.SetActive(false);

        if (iceTexture.gameObject.activeSelf)
            iceTexture.gameObject.SetActive(false);
    }
    private void TweenAlpha(UITexture tex, float f)
    {
        isShowingOverlayEffect = true;

        // Stopping tweens on this object first keeps an earlier fade or pulse from fighting the
        // new one.
        iTween.Stop(tex.gameObject);

        Hashtable hash = new Hashtable();
        hash.Add("easetype", iTween.EaseType.linear);
        hash.Add("from", tex.alpha);
        hash.Add("to", f);
        hash.Add("time", 0.2f);
        hash.Add("onupdate", (System.Action<object>)((obj) =>
        {
            tex.alpha = (float)obj;
        }));
        // After the 0.2 s fade, it loops ping-pong between f and a fifth of f, 2 s per leg; for
        // example, f = 0.5 pulses between 0.5 and 0.1.
        hash.Add("oncomplete", (System.Action<object>)((obj) =>
        {
            Hashtable extraHash = new Hashtable();
            extraHash.Add("easetype", iTween.EaseType.linear);
            extraHash.Add("looptype", iTween.LoopType.pingPong);
            extraHash.Add("from", f);
            extraHash.Add("to", f * 0.2f);
            extraHash.Add("time", 2f);
            extraHash.Add("onupdate", (System.Action<object>)((pulseAlpha) =>
            {
                tex.alpha = (float)pulseAlpha;
            }));
            iTween.ValueTo(tex.gameObject, extraHash);
        }));
        iTween.ValueTo(tex.gameObject, hash);
    }
}
