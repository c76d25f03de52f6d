/*
 * Wraps a LogicEvent with a Timer that has a single trigger point at 2, measured on
 * GameManager.dayActionTimer. When the timer reports index 0, the event's OnStartEvent runs. The
 * constructor registers this wrapper on the event, and the other methods only pass Run, Pause,
 * Resume and Kill through to the timer.
 */
using System.Collections.Generic;

public class RepeatEvent
{
    public Timer timer;
    public LogicEvent evt;

    public RepeatEvent(LogicEvent evt,float delay = 0)
    {
        this.evt = evt;
        // The trigger point is fixed at 2 regardless of arguments.
        float triggerTime = 2;
        timer = Timer.Create();
        // The timer's name joins the event name and the current unified timestamp with a tab.
        timer.name = evt.baseData.name + "\t" + DateTimeUtility.unifiedTimestamp;
        timer.timeArr = new List<float>() { triggerTime };
        timer.timeSpan = GameManager.dayActionTimer;
        timer.onTimeArrIndexChanged = (int index) => { OnRptTrigge(index); };
        evt.SetRptEvent(this);
    }

    /// <summary>
    /// 清除逻辑计时器
    /// </summary>
    public void Clear()
    {
        if (timer != null)
        {
            // The timer is killed but its reference is kept.
            timer.Kill();
        }
    }

    /// <summary>
    /// 开始循环事件
    /// </summary>
    public void Run()
    {
        timer.Run();
    }

    /// <summary>
    /// 暂停循环事件
    /// </summary>
    public void Pause()
    {
		timer.Pause ();
    }

    /// <summary>
    /// 恢复循环事件
    /// </summary>
    public void Resume()
    {
		timer.Resume ();
    }   

    /// <summary>
    /// 触发开始事件
    /// </summary>
    public void OnRptTrigge(int count)
    {
        // With a one-element timeArr, index 0 is the only index reported, so the event starts at
        // most once per timer run.
        if (count == 0)
        {
            evt.OnStartEvent();
        }
    }
}
