/// <summary>
/// A gift-task encounter. OnStartEvent places the task's fairy at enemyBasePos for enter-scene
/// tasks, else enemyInitPos. On a matching trigger the character walks to playBasePos and faces
/// right, then the fairy walks to enemyBasePos. For a task in progress with enough demanded items,
/// the items are removed and the task is completed. That leads to a join choice when newChaId is
/// set, or else to the completion plot and rewards. Too few items shows the progress plot. A new
/// task offers the gift plot; confirming starts the task and queues its temporary items.
/// </summary>
public class TaskGitEvent : TaskEvent
{
    Fairy pyFairy;
    public TaskGitEvent(TaskData dt) : base(dt) { }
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

                if (isProgressTask)
                {
                    if (canCompleteTask)
                    {
                        exploreController.RemoveItem(taskData.demandTaskItemId, taskData.demandTaskItemCount);
                        exploreController.exploreView.bagWidget.RefreshBag();
                        GameManager.instance.user.task.AddTaskToComplete(taskData.id);
                        if (taskData.newChaId != 0)
                        {
                            ShowTaskChat(plotData.completeMessage, pyFairy.id,plotData.twoChoice.confirmLabel,OnAgreeJoin, plotData.twoChoice.cancelLabel, OnRefuseJoin, false);
                        }
                        else {
                            ShowCompletePlot(delegate()
                            {
                                OnCompleteEventGitReward();
                                JoinChaCancel();
                            });
                        }
                    }
                    else
                    {
                        ShowProgressPlot(JoinChaCancel);
                    }

                    return;
                }
                else
                {
                    ShowGitPlot(onConfirm, onCancel);
                }
            });
        });
    }

    public void OnRefuseJoin()
    {
        ShowTaskChat(plotData.twoChoice.cancelMessage, pyFairy.id, null, null, null, null, true, 1, true, JoinChaCancel);
    }

    public void OnAgreeJoin()
    {
        ShowTaskChat(plotData.twoChoice.confirmMessage, pyFairy.id, null, null, null, null, false, 1, true,delegate() {
            OnCompleteEventGitReward();
            exploreController.exploreView.bagWidget.RefreshBag();
            MoveToPosition(pyFairy.fairyActionController, scene.playInitPos, OnEndEvent);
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
        GameManager.instance.user.task.AddTaskToProgress(taskData.id);

        ShowPlot(plotData.choice.confirmMessage, delegate ()
        {
            AddTaskItem();
            JoinChaCancel();
        }, true);
    }

    /// <summary>
    /// 取消 离开.
    /// </summary>
    public void onCancel()
    {
        ShowPlot(plotData.choice.cancelMessage, JoinChaCancel, false);
    }
}
