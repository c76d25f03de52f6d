/// <summary>
/// A one-step trade encounter. The task's fairy is placed like the gift event's, and on a matching
/// trigger the character and fairy meet and the gift plot is shown at once. Confirming with enough
/// demanded items removes them, refreshes the bag and completes the task. It then shows the confirm
/// message and grants rewards. With too few items, confirming shows winMessage instead. Cancel
/// shows the cancel message. Each branch ends with the fairy walking back to enemyInitPos and then
/// OnEndEvent.
/// </summary>
public class TaskPYEvent : TaskEvent
{
    Fairy pyFairy;
    public TaskPYEvent(TaskData dt) : base(dt) { }
    /// <summary>
    /// 开始此次事件.
    /// </summary>
    public override void OnStartEvent()
    {
        CreateFairy();
    }
    /// <summary>
    /// 执行事件. 
    /// </summary>
    /// <param name="type">探索触发类型.</param>
    public override void OnExecuteEvent(AwakeType type)
    {
        base.OnExecuteEvent(type);
        if (type == this.taskData.awakeType)
        {
            exploreController.isEventing = true;
            JoinChaMoveToChat();
        }
    }

    /// <summary>
    ///加入剧情交互.
    /// </summary>
    public void JoinChaMoveToChat()
    {
        MoveToPosition(cha.fairyActionController, scene.playBasePos, delegate ()
        {
            cha.fairyActionController.ChangeDirection("r");
            WalkToPosition(pyFairy.fairyActionController, scene.enemyBasePos, delegate ()
            {
                ShowGitPlot(onConfirm, onCancel);
            });
        });
    }

    /// <summary>
    /// 创建角色.
    /// </summary>
    private void CreateFairy()
    {
        pyFairy = LoadFairy(taskData.modelId);
        pyFairy.fairyActionController.StartIdle();
        pyFairy.fairyActionController.transform.parent = cha.actionController.transform.parent;
        if (isEnterSceneAwakeTask)
        {
            pyFairy.fairyActionController.gameObject.transform.localPosition = scene.enemyBasePos;
        }
        else
        {
            pyFairy.fairyActionController.gameObject.transform.localPosition = scene.enemyInitPos;
        }

        pyFairy.fairyActionController.SetChaAlpha(1);
    }

    /// <summary>
    /// 金角离开.
    /// </summary>
    private void JoinChaCancel()
    {
        WalkToPosition(pyFairy.fairyActionController, scene.enemyInitPos, delegate ()
        {
            OnEndEvent();
        });

    }

    /// <summary>
    /// 确定剧情.
    /// </summary>
    public void onConfirm()
    {

        if (canCompleteTask)
        {
            exploreController.RemoveItem(taskData.demandTaskItemId, taskData.demandTaskItemCount);
            view.bagWidget.RefreshBag();
            GameManager.instance.user.task.AddTaskToComplete(taskData.id);
            ShowPlot(plotData.choice.confirmMessage, delegate ()
            {
                OnCompleteEventGitReward();
                JoinChaCancel();
            }, false);
        }
        else
        {
            ShowPlot(plotData.winMessage, JoinChaCancel,false);
        }
    }

    /// <summary>
    /// 取消 离开.
    /// </summary>
    public void onCancel()
    {
        ShowPlot(plotData.choice.cancelMessage, JoinChaCancel, false);
    }
}
