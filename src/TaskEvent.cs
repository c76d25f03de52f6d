/*
 * Base for task events met while exploring, built from a TaskData entry. GetTaskEvent picks the
 * subclass from the data's classKey. A trigger reaches OnExecuteEvent, which reacts only when its
 * type equals the task's awake type: it marks the event executed, pauses exploration and closes
 * the bag. canCompleteTask decides completion from taskParam. Rewards and temporary items are
 * queued as LootData through exploreController.WillPickLootData. ShowTaskChat wraps
 * TaskManager.ShowTaskChat, logging chosen answers in NoteManager and adding every message to the
 * note history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaskEvent : ExploreLogicEvent
{
    /// <summary>
    /// Compared against taskData.awakeType to decide whether a trigger applies to this event.
    /// </summary>
    public enum AwakeType
    {
        Time,            //时间.
        EnterScene,      //进入场景.
        ExploreItem,     //探索物品.
        BackHome,        //回家.
    }

    public TaskData taskData;
    /// <summary>
    /// Set when a matching trigger arrives; nothing in this class clears it.
    /// </summary>
    public bool isExecute = false; //是否已经执行.

    public TaskEvent(TaskData dt)
    {
        this.taskData = dt;
    }

    /// <summary>
    /// Plot texts and choice labels used by the Show methods come from here.
    /// </summary>
    public TaskPlotData plotData { get { return taskData.plotData; } }

    /// <summary>
    /// 是否为进行中的任务.
    /// </summary>
	public bool isProgressTask{ get{ return GameManager.instance.user.task.isProgressTask (taskData.id);}}
    /// <summary>
    /// 此任务能否完成.
    /// </summary>
    public bool canCompleteTask
    {
        get
        {
            // taskParam selects the rule; values other than "Task" and "Discard", including a
            // numeric model id, fall to the item-count check.
            switch (taskData.taskParam)
            {
                //任务道具.
                case "Task":
                    return GameManager.instance.user.task.isCompleteTask(taskData.demandTaskItemId);
                //丢弃道具. 拿废弃灵石还一个灵石.
                case "Discard":
                    return GameManager.instance.user.task.isWillComplete(taskData.id);
                //默认为探索道具 数量足够.
                default:
                    // Example: a demand of 3 with 2 items in the explore bag returns false.
                    return exploreController.getItemCountById(taskData.demandTaskItemId) >= taskData.demandTaskItemCount;
            }
        }
    }
    /// <summary>
    /// 是否为进入场景监听触发的任务.
    /// </summary>
    public bool isEnterSceneAwakeTask { get { return taskData.awakeType == AwakeType.EnterScene; } }
    /// <summary>
    /// 是否为探索物品监听触发的任务.
    /// </summary>
    public bool isExploreItemAwakeTask { get { return taskData.awakeType == AwakeType.ExploreItem; } }
    /// <summary>
    /// 是否为返回家监听触发的任务.
    /// </summary>
	public bool isBackHomeAwakeTask { get { return taskData.awakeType == AwakeType.BackHome; } }
    /// <summary>
    /// 是否为时间触发的任务
    /// </summary>
    public bool isTimeAwakeTask { get { return taskData.awakeType == AwakeType.Time; } }

    /// <summary>
    /// Reads the user's note manager; ShowTaskChat's history call goes through
    /// GameManager.instance.noteManager instead.
    /// </summary>
    public NoteManager NoteManager { get { return GameManager.instance.user.noteManager; } }

    //---------------------核心逻辑-------------------

    /// <summary>
    /// 开始此次事件.
    /// </summary>
    public override void OnStartEvent()
    {
    }


    /// <summary>
    /// 执行事件. 
    /// </summary>
    /// <param name="type">探索触发类型.</param>
    public virtual void OnExecuteEvent(AwakeType type)
    {

        // Triggers of any other type are ignored, so an event reacts only to its own awake type.
        if (type == this.taskData.awakeType)
        {
            isExecute = true;
            exploreController.PauseExplore();
            exploreController.exploreView.CloseBag();
        }
    }
    /// <summary>
    /// 结束事件.
    /// </summary>
    public override void EventComplete()
    {
    }

    /// <summary>
    /// 显示角色自言自语.
    /// </summary>
    /// <param name="fairy">角色.</param>
    /// <param name="desc">自言自语内容.</param>
    public override void ShowChaChat(Fairy fairy, string desc, Action complete = null)
    {
        // The speaker is shown on the left only when it is the party character cha.
        ShowTaskChat(desc, fairy.id, null, null, null, null, fairy.id == cha.id ? true : false, 1, true, complete);
    }

    public override void ShowEnemyDieChat(Fairy fairy, Action complete = null)
    {
        ShowTaskChat(plotData.winMessage, fairy.id, null, null, null, null, fairy.id == cha.id ? true : false, 1, true, complete);
    }

    /// <summary>
    /// 添加任务产生的道具. 馈赠-杯子等. 
    /// </summary>
    public void AddTaskItem()
    {
        if (!string.IsNullOrEmpty(taskData.taskTempItem))
        {
            // Empty pieces from stray commas are dropped, so "A,B," yields two items. Each piece
            // is turned into an Item by GetItemByParameter.
            List<string> items = taskData.taskTempItem.Split(',').Where(s => !string.IsNullOrEmpty(s)).ToList();
            foreach (string pramStr in items)
            {
                Item itemdata = Item.GetItemByParameter(pramStr);
                int itemId = itemdata.id;
                int itemCount = itemdata.amount;
                LootData lootData = new LootData();
                lootData.itemId = itemId;
                lootData.itemCount = itemCount;
                exploreController.WillPickLootData(lootData);
            }
        }
    }

    /// <summary>
    /// 完成任务产生的贸易. 如馈赠鸟. 
    /// </summary>
    public override void OnCompleteEventGitReward()
    {
        // rewardItemCounts is indexed in step with rewardItemIds and must be at least as long.
        for (int i = 0; i < taskData.rewardItemIds.Count; i++)
        {
            int itemId = taskData.rewardItemIds[i];
            int itemCount = taskData.rewardItemCounts[i];
            LootData lootData = new LootData();
            lootData.itemId = itemId;
            lootData.itemCount = itemCount;

            exploreController.WillPickLootData(lootData);
        }
        // A newChaId of 0 means no character joins; otherwise the new character joins at a fixed
        // point and starts a random walk.
        if (taskData.newChaId != 0)
        {
            var newCha = new Character(taskData.newChaId, new Vector3(-5, -1.2f, -1));
            GameManager.instance.JoinCha(newCha);
            newCha.actionController.RandomWlak();
        }
    }

    /// <summary>
    /// 根据任务Id获得任务事件.
    /// </summary>
    /// <returns>The task event.</returns>
    /// <param name="taskId">Task identifier.</param>
    public static TaskEvent GetTaskEvent(int taskId)
    {
        TaskData dt = null;
        // An unknown task id or an unmatched classKey returns null, so callers must check the
        // result.
        if (GameDataManager.instance.taskDataDic.ContainsKey(taskId))
        {
            dt = GameDataManager.instance.taskDataDic[taskId];
        }
        if (dt == null) { return null; }
        // classKey must match one of these names exactly, case included.
        if (dt.classKey.Equals("TaskGitEvent")) { return new TaskGitEvent(dt); }
        if (dt.classKey.Equals("TaskBattleEvent")) { return new TaskBattleEvent(dt); }
        if (dt.classKey.Equals("TaskBattleBuryEvent")) { return new TaskBattleBuryEvent(dt); }
        if (dt.classKey.Equals("TaskThreatenEvent")) { return new TaskThreatenEvent(dt); }
        if (dt.classKey.Equals("TaskPYEvent")) { return new TaskPYEvent(dt); }
        return null;
    }

    /// <summary>
    /// 探索结束.
    /// </summary>
    public void OnExploreOver()
    {
        DestoryObjList();
    }

    /// <summary>
    /// Expects "id*count" pieces, for example "101*2,205*1", which queues id 101 twice and id 205
    /// once. A piece without '*' or with non-numeric text throws.
    /// </summary>
    void AddTaskTempItem()
    {
        if (!string.IsNullOrEmpty(taskData.taskTempItem))
        {
            string[] itemStrs = taskData.taskTempItem.Split(',');
            for (int i = 0; i < itemStrs.Length; i++)
            {
                int[] idAndCount = itemStrs[i].Split('*').Select(int.Parse).ToArray();
                int itemId = idAndCount[0];
                int itemCount = idAndCount[1];
                LootData lootData = new LootData();
                lootData.itemId = itemId;
                lootData.itemCount = itemCount;
                exploreController.WillPickLootData(lootData);
            }
        }
    }

    /// <summary>
    /// 普通剧情
    /// </summary>
    /// <param name="message"></param>
    /// <param name="callBack"></param>
    public void ShowPlot(string message,System.Action callBack = null,bool showNotice = false)
    {
        // The task's own model speaks on the right, with no mask. showNotice is passed as
        // hasImageId, so it decides whether the notice image is attached.
        ShowTaskChat(message, taskData.modelId, null, null, null, null,false,1, false, callBack,showNotice);
    }

    /// <summary>
    /// 馈赠剧情
    /// </summary>
    /// <param name="confirm"></param>
    /// <param name="cancel"></param>
    public void ShowGitPlot(Action confirm, Action cancel)
    {
        // Uses the choice labels, so both callbacks are wrapped and the answer is logged.
        ShowTaskChat(plotData.plotMessage, taskData.modelId,
            plotData.choice.confirmLabel, confirm,
            plotData.choice.cancelLabel, cancel, false, 1, false);
    }

    public void ShowProgressPlot(Action action = null)
    {
        ShowTaskChat(plotData.progressMessage, taskData.modelId, null, null, null, null, false, 1, false, action);
    }

    public void ShowCompletePlot(Action action = null)
    {
        ShowTaskChat(plotData.completeMessage, taskData.modelId, null, null, null, null, false, 1, false, action);
    }

    public void ShowTaskChat(string message,int modelId,
     string confirmLabel = null, Action confirm = null,
     string cancelLabel = null, Action cancel = null ,
     bool isLeft = true, float iconScale = 1f, bool showMask = true, Action callBack = null,bool hasImageId = false)
    {
        // Only a two-button dialogue wraps the callbacks: the chosen label is recorded under the
        // explore data's name before the caller's action runs.
        if (confirm != null && cancel != null)
        {
            TaskManager.ShowTaskChat(message, modelId,
           confirmLabel,
           ()=> {
               if (confirm != null)
               {
                   NoteManager.AddTaskRequestResult(exploreController.data.name, confirmLabel, true);
                   confirm();
               }
           },
            cancelLabel,
            ()=> {
                if (cancel != null)
                {
                    NoteManager.AddTaskRequestResult(exploreController.data.name, cancelLabel, true);
                    cancel();
                }
            }, isLeft, iconScale, showMask, callBack, hasImageId ? taskData.noticeImgId : string.Empty);
        }
        else {
            // With one or no callback, the dialogue is shown as given and nothing is logged in
            // NoteManager.
            TaskManager.ShowTaskChat(message, modelId,
           confirmLabel,confirm,
            cancelLabel,
            cancel, isLeft, iconScale, showMask, callBack, hasImageId ? taskData.noticeImgId : string.Empty);
        }

        // Runs as soon as the dialogue is shown, not when it closes. hasImageId picks noticeImgId,
        // otherwise an empty string.
        GameManager.instance.noteManager.AddHistory(message,modelId, exploreController.data.name, hasImageId ? taskData.noticeImgId : string.Empty);
    }
}
