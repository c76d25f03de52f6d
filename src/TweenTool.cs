using System;
using UnityEngine;

public static class TweenTool
{
    /// <summary>
    /// Tweens a float from 'from' to 'to' over time seconds after delay seconds; onUpdate gets each
    /// value and onComplete runs at the end. The name lets iTween.StopByName stop it.
    /// </summary>
    public static void ITweenValueTo(GameObject target, string name, float from, float to, float time, float delay,
        iTween.LoopType loopType, iTween.EaseType easeType, Action<object> onUpdate, Action<object> onComplete)
    {
        iTween.ValueTo(target, iTween.Hash(
            "name", name,
            "from", from,
            "to", to,
            "time", time,
            "delay", delay,
            "looptype", loopType,
            "easetype", easeType,
            "onupdate", onUpdate,
            "oncomplete", onComplete));
    }
}
