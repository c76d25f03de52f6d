using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delays and repeats on the engine's time. A timer may belong to a host object: it is dropped
/// without firing once the host is destroyed, and the static Stop, Pause and Resume act on the
/// timers of one host, all of them or those with one name. Every timer is advanced each frame by a
/// hidden "[Timer]" object.
///
/// One run lasts timeSpan seconds, then the action runs (RunTimer); with isEndless it never ends.
/// Meanwhile onRepeatChanged fires every timeRepeat seconds, and onTimeArrIndexChanged(k) fires
/// once when the run passes timeArr[k] seconds.
/// </summary>
public class Timer
{
    public string name;
    public bool isEndless;
    public float timeRepeat;
    public float timeSpan;
    public List<float> timeArr;
    public Action<Timer> onRepeatChanged;
    public Action<int> onTimeArrIndexChanged;

    GameObject host;
    bool hasHost;
    Action action;
    bool unscaled;
    float elapsed;
    float nextRepeat;
    int arrIndex;
    bool running;
    bool paused;
    int runId;

    // Frame steps add up with rounding error; a time within this of a mark counts as reached.
    const float epsilon = 1e-4f;

    static readonly List<Timer> timers = new List<Timer>();
    static Runner runner;

    /// <summary>
    /// Seconds left in the current run.
    /// </summary>
    public float timeleft
    {
        get { return Mathf.Max(0f, timeSpan - elapsed); }
    }

    #region create

    public static Timer Create()
    {
        return Create(null);
    }

    public static Timer Create(GameObject host)
    {
        var timer = new Timer();
        timer.host = host;
        timer.hasHost = !ReferenceEquals(host, null);
        return timer;
    }

    /// <summary>
    /// Runs action once after time seconds.
    /// </summary>
    public static Timer RunTimer(Action action, float time, string name = null)
    {
        return RunTimer(null, action, time, null, name);
    }

    /// <summary>
    /// Runs action once after time seconds, unless the host is destroyed first. The tag is not
    /// used; name is what Stop, Pause and Resume match.
    /// </summary>
    public static Timer RunTimer(GameObject host, Action action, float time, string tag = null, string name = null)
    {
        var timer = Create(host);
        timer.name = name;
        timer.action = action;
        timer.timeSpan = time;
        timer.Run();
        return timer;
    }

    /// <summary>
    /// Runs action once after delay seconds; with ignoreTimeScale (the default) the delay counts
    /// unscaled time, else scaled time.
    /// </summary>
    public static Timer DelayTrigger(float delay, Action action, bool ignoreTimeScale = true)
    {
        var timer = Create(null);
        timer.action = action;
        timer.timeSpan = delay;
        timer.unscaled = ignoreTimeScale;
        timer.Run();
        return timer;
    }

    #endregion

    #region by host

    /// <summary>
    /// Kills the host's timers: all of them when name is null or empty, else those with that name.
    /// A null host has none.
    /// </summary>
    public static void Stop(GameObject host, string name = null)
    {
        foreach (var timer in Find(host, name))
        {
            timer.Kill();
        }
    }

    public static void Pause(GameObject host, string name = null)
    {
        foreach (var timer in Find(host, name))
        {
            timer.Pause();
        }
    }

    public static void Resume(GameObject host, string name = null)
    {
        foreach (var timer in Find(host, name))
        {
            timer.Resume();
        }
    }

    static List<Timer> Find(GameObject host, string name)
    {
        var found = new List<Timer>();
        if (ReferenceEquals(host, null))
        {
            return found;
        }
        foreach (var timer in timers)
        {
            if (ReferenceEquals(timer.host, host) && (string.IsNullOrEmpty(name) || timer.name == name))
            {
                found.Add(timer);
            }
        }
        return found;
    }

    #endregion

    #region instance

    /// <summary>
    /// Starts a run from zero; a timer already running starts over.
    /// </summary>
    public void Run()
    {
        elapsed = 0f;
        nextRepeat = timeRepeat;
        arrIndex = 0;
        paused = false;
        running = true;
        runId++;
        if (!timers.Contains(this))
        {
            timers.Add(this);
        }
        if (runner == null)
        {
            var go = new GameObject("[Timer]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
    }

    /// <summary>
    /// Ends the timer without firing anything.
    /// </summary>
    public void Kill()
    {
        running = false;
        runId++;
        timers.Remove(this);
    }

    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }

    void Tick()
    {
        if (!running || paused)
        {
            return;
        }
        if (hasHost && host == null)
        {
            Kill();
            return;
        }

        int id = runId;
        elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;

        while (timeArr != null && arrIndex < timeArr.Count && timeArr[arrIndex] <= elapsed + epsilon)
        {
            int k = arrIndex++;
            if (onTimeArrIndexChanged != null)
            {
                onTimeArrIndexChanged(k);
            }
            if (id != runId)
            {
                return;
            }
        }

        while (timeRepeat > 0f && nextRepeat <= elapsed + epsilon && (isEndless || nextRepeat <= timeSpan + epsilon))
        {
            nextRepeat += timeRepeat;
            if (onRepeatChanged != null)
            {
                onRepeatChanged(this);
            }
            if (id != runId)
            {
                return;
            }
        }

        if (!isEndless && elapsed + epsilon >= timeSpan)
        {
            Kill();
            if (action != null)
            {
                action();
            }
        }
    }

    #endregion

    /// <summary>
    /// Advances every timer once a frame.
    /// </summary>
    class Runner : MonoBehaviour
    {
        void Update()
        {
            foreach (var timer in timers.ToArray())
            {
                try
                {
                    timer.Tick();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
