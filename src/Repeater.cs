using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A counting clock on the engine's time. Once Run, it calls onTrigger(count, this) every
/// repeatInterval seconds with count 1, 2, 3…, and the run ends by itself after repeatCount
/// seconds, on its last tick. GameManager's hour sets repeatCount to dayActionTimer and
/// repeatInterval to dayActionTimer/60, so an hour is 60 ticks spread over dayActionTimer seconds.
/// Reset stops the clock, and the next Run counts from 1 again. A repeater of a host that is
/// destroyed stops; every repeater is advanced each frame by a hidden "[Repeater]" object.
/// </summary>
public class Repeater
{
    public string name;
    public Action<int, Repeater> onTrigger;
    /// <summary>
    /// Length of one run in seconds; by default a run does not end.
    /// </summary>
    public int repeatCount = int.MaxValue;
    /// <summary>
    /// Seconds between two ticks.
    /// </summary>
    public float repeatInterval = 1f;

    GameObject host;
    bool hasHost;
    int count;
    double elapsed;
    bool running;
    bool paused;
    int runId;

    static readonly List<Repeater> repeaters = new List<Repeater>();
    static Runner runner;

    /// <summary>
    /// A stopped repeater; host may be null.
    /// </summary>
    public static Repeater Create(GameObject host, string name)
    {
        var repeater = new Repeater();
        repeater.host = host;
        repeater.hasHost = !ReferenceEquals(host, null);
        repeater.name = name;
        return repeater;
    }

    /// <summary>
    /// Starts a run from tick 1; a repeater already running starts over.
    /// </summary>
    public void Run()
    {
        count = 0;
        elapsed = 0;
        paused = false;
        running = true;
        runId++;
        if (!repeaters.Contains(this))
        {
            repeaters.Add(this);
        }
        if (runner == null)
        {
            var go = new GameObject("[Repeater]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
    }

    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }

    /// <summary>
    /// Stops the clock and sets the count back to 0.
    /// </summary>
    public void Reset()
    {
        Stop();
        count = 0;
        elapsed = 0;
        paused = false;
    }

    void Stop()
    {
        running = false;
        runId++;
        repeaters.Remove(this);
    }

    void Tick()
    {
        if (!running || paused)
        {
            return;
        }
        if (hasHost && host == null)
        {
            Stop();
            return;
        }

        int id = runId;
        elapsed += Time.deltaTime;
        // Ticks are counted from the time run so far, so rounding never drops the run's last tick:
        // 5 seconds at 5/60 gives exactly 60.
        long due = (long)Math.Floor(elapsed / repeatInterval + 1e-4);
        long last = (long)Math.Round(repeatCount / (double)repeatInterval);
        while (!paused && count < due && count < last)
        {
            count++;
            if (onTrigger != null)
            {
                onTrigger(count, this);
            }
            if (id != runId)
            {
                return;
            }
        }
        if (count >= last)
        {
            Stop();
        }
    }

    /// <summary>
    /// Advances every running repeater once a frame.
    /// </summary>
    class Runner : MonoBehaviour
    {
        /// <summary>
        /// Every clock stops with the runner (the engine starting over), so none of them ticks into
        /// the next start.
        /// </summary>
        void OnDestroy()
        {
            repeaters.Clear();
        }

        void Update()
        {
            foreach (var repeater in repeaters.ToArray())
            {
                try
                {
                    repeater.Tick();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
