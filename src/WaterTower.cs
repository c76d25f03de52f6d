/*
 * Water tower that tracks a sewage count, starting at 10 and capped at MaxSewageCount (20). The
 * count gains 2 at each new day, gains 1 after every createSpace (2) desk actions, and loses 2 per
 * completed job. The tower is ready only while the count is above 2, that is, at 3 or more.
 */
using UnityEngine;

public class WaterTower : Desk
{
    public static int MaxSewageCount = 20;

    public static int createSpace = 2;

    private int createSchedule;

    private int currentSewage = 10;

    public override bool isReady()
    {
        return currentSewage > 2;
    }

    public override void StartNewDay()
    {
        base.StartNewDay();
        AddSewage(2);
    }

    protected override void DeskActionEnd()
    {
        // Counts finished actions, and every second one adds 1 sewage before the counter resets.
        createSchedule += 1;
        if (createSchedule >= createSpace)
        {
            AddSewage(1);
            createSchedule = 0;
        }
    }

    protected override void OnJobComplete()
    {
        base.OnJobComplete();
        AddSewage(-2);
    }

    private void AddSewage(int count)
    {
        // A positive addition at the cap is ignored, and any other addition is clamped. For
        // example, 19 + 2 gives 21, which becomes 20.
        if (count > 0 && currentSewage >= MaxSewageCount)
        {
            return;
        }

        currentSewage += count;
        currentSewage = currentSewage > MaxSewageCount ? MaxSewageCount : currentSewage;
    }

    [ContextMenu("OnWreck")]
    public override void OnWreck()
    {
        base.OnWreck();
        CreatEffect(0);
        Debug.Log("水塔破坏");
    }
}
