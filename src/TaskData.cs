/*
 * Task definition built from one parameter string: requirements, hp, attack and miss values,
 * reward lists and outcome values. The constructor also maps demandAwake to an awake type and
 * splits the reward id and count lists. Helpers look up the plot in taskPlotDic, roll a random
 * demand time, and test whether a discard matches the task's demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaskData : GameBaseData
{
    public int taskType;

    public int demandCompleteTaskId;

    public int demandProgressTaskId;

    public int plotId;

    public string taskParam;

    public int taskPoint;

    public int demandDay;

    public int demandShuttleType;

    public int demandAwake;

    public int modelId;

    public int hp;

    public int atk;

    public int atkInjuryRatio;

    public int atkType;

    public int missRatio;

    public string noticeImgId;

    public string taskTempItem;

    public int demandTaskPointId;

    public int demandTaskItemId;

    public int demandTaskItemCount;

    public List<int> rewardItemIds;

    public List<int> rewardItemCounts;

    public int newChaId;

    public int mood;

    public int injury;

    public int hurt;

    public string classKey;

    public TaskEvent.AwakeType awakeType;

    public int randomTime;

    public TaskData(string parameter) : base(parameter)
    {
        classKey = s;
        taskType = i;
        demandCompleteTaskId = i;
        demandProgressTaskId = i;
        plotId = i;
        taskParam = s;
        taskPoint = i;
        demandDay = i;
        demandShuttleType = i;
        demandAwake = i;
        // 1 maps to EnterScene, 2 to ExploreItem, 3 to BackHome, and any other value, 0 included,
        // to Time.
        if (demandAwake == 1)
        {
            awakeType = TaskEvent.AwakeType.EnterScene;
        }
        else
        {
            if (demandAwake == 2)
            {
                awakeType = TaskEvent.AwakeType.ExploreItem;
            }
            else
            {
                if (demandAwake == 3)
                {
                    awakeType = TaskEvent.AwakeType.BackHome;
                }
                else
                {
                    awakeType = TaskEvent.AwakeType.Time;
                }
            }
        }

        modelId = i;
        hp = i;
        atk = i;
        atkInjuryRatio = i;
        atkType = i;
        missRatio = i;
        noticeImgId = s;
        taskTempItem = s;
        demandTaskPointId = i;
        demandTaskItemId = i;
        demandTaskItemCount = i;
        string idsText = s;
        string countsText = s;
        // Empty segments are skipped, e.g. "5,,8," gives [5, 8]; a non-numeric segment makes
        // int.Parse throw.
        rewardItemIds = (from str in idsText.Split(',')
            where !string.IsNullOrEmpty(str)
            select int.Parse(str)).ToList();
        rewardItemCounts = (from str in countsText.Split(',')
            where !string.IsNullOrEmpty(str)
            select int.Parse(str)).ToList();
        newChaId = i;
        mood = i;
        injury = i;
        hurt = i;
    }

    public TaskPlotData plotData
    {
        get
        {
            // Returns null when plotId has no entry.
            if (GameDataManager.instance.taskPlotDic.ContainsKey(plotId))
            {
                return GameDataManager.instance.taskPlotDic[plotId];
            }

            return null;
        }
    }

    public void RandomDemandTime()
    {
        // Random.Range with ints excludes the upper bound, so the offset runs from -5 to 4;
        // demandAwake 2 gives -3 to 6.
        randomTime = demandAwake + UnityEngine.Random.Range(-5, 5);
    }

    /// <summary>
    /// Task point 99 marks an AVP task; task types from 10000 up count as expel tasks.
    /// </summary>
    public bool isAvp => taskPoint == 99;
    public bool isExpelTask => taskType >= 10000;

    public bool isCompleteDiscard(int id, int count, int point)
    {
        // taskParam must start with Discard and every check must hold. With demand item 12 x3 at
        // point 5, (12, 4, 5) passes and (12, 2, 5) fails on count.
        return !string.IsNullOrEmpty(taskParam) && taskParam.StartsWith("Discard") && id == demandTaskItemId &&
               count >= demandTaskItemCount && point == demandTaskPointId;
    }
}
