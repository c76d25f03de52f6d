// Stand-in for iTween (tween library): Hash, ValueTo, MoveTo, Stop, StopByName, Pause and Resume, run over the engine's simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running tween; ValueTo and MoveTo add one of these to the target object, and it advances
/// each Update by Time.deltaTime. Hashtable keys are read without regard to case.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInOutSine,
        easeInOutCubic,
        easeOutCubic,
        easeOutQuad,
        easeOutQuart
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    static readonly List<iTween> running = new List<iTween>();

    GameObject target;
    string tweenName;
    bool isMove;
    bool isLocal;
    bool isVector;
    float fromFloat;
    float toFloat;
    Vector3 fromVector;
    Vector3 toVector;
    float duration = 1f;
    float delay;
    EaseType? easeType;
    LoopType loopType = LoopType.none;
    object onStart;
    object onUpdate;
    object onComplete;

    float elapsed;
    bool started;
    bool reversed;
    bool paused;
    bool stopped;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        // A trailing argument with no partner is dropped here, while iTween proper logs an error
        // and returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>
    /// Tweens a float or Vector3 from "from" to "to", handing each value to "onupdate".
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Create(target, args);
        if (tween == null)
        {
            return;
        }
        object from = Get(args, "from");
        object to = Get(args, "to");
        if (from is Vector3 || to is Vector3)
        {
            tween.isVector = true;
            tween.fromVector = from is Vector3 ? (Vector3)from : Vector3.zero;
            tween.toVector = to is Vector3 ? (Vector3)to : Vector3.zero;
        }
        else
        {
            tween.fromFloat = ToFloat(from, 0f);
            tween.toFloat = ToFloat(to, 0f);
        }
    }

    /// <summary>
    /// Moves the target's position (or localPosition with "islocal") from where it is when the tween
    /// starts to "position".
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = Create(target, args);
        if (tween == null)
        {
            return;
        }
        tween.isMove = true;
        tween.isVector = true;
        object local = Get(args, "islocal");
        tween.isLocal = local is bool && (bool)local;
        // Only "position" is read; iTween proper also takes "x", "y", "z", "path" and "speed",
        // which this stub ignores, so without "position" the tween targets where the object
        // already is.
        object position = Get(args, "position");
        tween.toVector = position is Vector3 ? (Vector3)position : target.transform.position;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in On(target))
        {
            tween.Kill();
        }
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween tween in On(target))
        {
            if (tween.tweenName == name)
            {
                tween.Kill();
            }
        }
    }

    public static void Pause(GameObject target)
    {
        foreach (iTween tween in On(target))
        {
            tween.paused = true;
        }
    }

    public static void Resume(GameObject target)
    {
        foreach (iTween tween in On(target))
        {
            tween.paused = false;
        }
    }

    static iTween Create(GameObject target, Hashtable args)
    {
        if (target == null)
        {
            return null;
        }
        // Tweens added here run side by side, while iTween proper stops an earlier running tween
        // of the same kind on the object when a new one starts.
        iTween tween = target.AddComponent<iTween>();
        tween.target = target;
        tween.tweenName = Get(args, "name") as string;
        tween.duration = ToFloat(Get(args, "time"), 1f);
        tween.delay = ToFloat(Get(args, "delay"), 0f);
        object ease = Get(args, "easetype");
        if (ease is EaseType)
        {
            tween.easeType = (EaseType)ease;
        }
        object loop = Get(args, "looptype");
        if (loop is LoopType)
        {
            tween.loopType = (LoopType)loop;
        }
        tween.onStart = Get(args, "onstart");
        tween.onUpdate = Get(args, "onupdate");
        tween.onComplete = Get(args, "oncomplete");
        // "ignoretimescale" is accepted; the engine stand-in has no time scale, so every tween runs on Time.deltaTime.
        running.Add(tween);
        return tween;
    }

    static List<iTween> On(GameObject target)
    {
        List<iTween> found = new List<iTween>();
        foreach (iTween tween in running.ToArray())
        {
            if (tween != null && !tween.stopped && ReferenceEquals(tween.target, target))
            {
                found.Add(tween);
            }
        }
        return found;
    }

    static object Get(Hashtable args, string key)
    {
        foreach (DictionaryEntry entry in args)
        {
            if (entry.Key is string && string.Equals((string)entry.Key, key, StringComparison.OrdinalIgnoreCase))
            {
                return entry.Value;
            }
        }
        return null;
    }

    static float ToFloat(object value, float fallback)
    {
        if (value == null)
        {
            return fallback;
        }
        return Convert.ToSingle(value);
    }

    void Update()
    {
        if (stopped || paused)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!started)
        {
            started = true;
            if (isMove)
            {
                fromVector = isLocal ? transform.localPosition : transform.position;
            }
            Call(onStart);
            if (stopped)
            {
                return;
            }
        }

        float percent = duration <= 0f ? 1f : Math.Min((elapsed - delay) / duration, 1f);
        Apply(percent);
        if (stopped || percent < 1f)
        {
            return;
        }

        if (loopType == LoopType.none)
        {
            Kill();
            Call(onComplete);
            return;
        }
        // loop restarts from the start and pingPong turns back; both call oncomplete each time round.
        elapsed = duration <= 0f ? delay : elapsed - duration;
        if (loopType == LoopType.pingPong)
        {
            reversed = !reversed;
        }
        Call(onComplete);
    }

    void Apply(float percent)
    {
        float t = Ease(reversed ? 1f - percent : percent);
        object value;
        if (isVector)
        {
            Vector3 v = new Vector3(
                fromVector.x + (toVector.x - fromVector.x) * t,
                fromVector.y + (toVector.y - fromVector.y) * t,
                fromVector.z + (toVector.z - fromVector.z) * t);
            if (isMove)
            {
                if (isLocal)
                {
                    transform.localPosition = v;
                }
                else
                {
                    transform.position = v;
                }
            }
            value = v;
        }
        else
        {
            value = fromFloat + (toFloat - fromFloat) * t;
        }
        Call(onUpdate, value);
    }

    float Ease(float t)
    {
        if (easeType == null)
        {
            // No easetype given: a fast start that slows into the end.
            return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
        }
        switch (easeType.Value)
        {
            case EaseType.easeInOutSine:
                return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
            case EaseType.easeOutCubic:
                return 1f - (float)Math.Pow(1f - t, 3);
            case EaseType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case EaseType.easeOutQuart:
                return 1f - (float)Math.Pow(1f - t, 4);
            default:
                return t;
        }
    }

    /// <summary>
    /// Callbacks come as Action&lt;object&gt; delegates or as a method name sent to the target.
    /// </summary>
    void Call(object callback, object value = null)
    {
        Action<object> action = callback as Action<object>;
        if (action != null)
        {
            action(value);
            return;
        }
        string method = callback as string;
        if (!string.IsNullOrEmpty(method) && target != null)
        {
            // A method name is sent with no argument, so a named "onupdate" never gets the tweened
            // value, and the "...target" and "...params" keys go unread; iTween proper passes the
            // value and honours both.
            target.SendMessage(method);
        }
    }

    void Kill()
    {
        stopped = true;
        running.Remove(this);
        Destroy(this);
    }

    void OnDestroy()
    {
        stopped = true;
        running.Remove(this);
    }
}
