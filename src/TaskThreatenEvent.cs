/*
 * A threat encounter with two figures. OnStartEvent loads an enemy from modelId, applies
 * TaskData's combat stats and idles it at enemyBasePos facing right. It also loads a second figure
 * whose model id is parsed from taskParam. On a matching trigger, confirming the plot sends the
 * character into battle with this event, and cancelling resumes and ends exploration. When the
 * enemy dies the task is completed and the second figure offers to join. Agreeing walks her to
 * playInitPos and grants the base rewards; refusing walks her to enemyInitPos. Both resume
 * exploration.
 */
using System;

public class TaskThreatenEvent : TaskEvent
{
    public Enemy enemy;
    public Enemy women;

    public TaskThreatenEvent(TaskData data) : base(data) { }

    public override void OnStartEvent()
    {
        CreateCha();
    }

    /// <summary>
    /// 创建角色.
    /// </summary>
    private void CreateCha()
    {
        //创建敌人.
        enemy = LoadEnemy(taskData.modelId);
        // The enemy loaded above gets HP, attack, injury ratio, attack type and miss ratio from
        // the task data.
        enemy.changeHP(taskData.hp);
        enemy.changeLivePar(Fairy.LivePara.atk, taskData.atk);
        enemy.changeLivePar(Fairy.LivePara.atkInjuryRatio, taskData.atkInjuryRatio);
        enemy.SetAtkType(taskData.atkType);
        enemy.changeLivePar(Fairy.LivePara.missRatio, taskData.missRatio);
        enemy.fairyActionController.ChangeDirection("r");
        enemy.fairyActionController.transform.parent = ExploreScene.instance.chaParent;
        enemy.fairyActionController.gameObject.transform.localPosition = scene.enemyBasePos;
        enemy.fairyActionController.StartIdle();
        //创建女人.
        women = LoadEnemy(int.Parse(taskData.taskParam));
        // taskParam must hold the second figure's integer model id; the parse above throws
        // otherwise.
        women.fairyActionController.ChangeDirection("l");
        women.fairyActionController.StartIdle();
        women.fairyActionController.transform.parent = ExploreScene.instance.chaParent;
        // The second figure's position is a fixed local point, unlike the enemy's scene-supplied
        // one.
        women.fairyActionController.gameObject.transform.localPosition = new UnityEngine.Vector3(10, 1.2f, 0);
    }

    public override void ShowEnemyDieChat(Fairy fairy, Action complete = null)
    {
        // The task is marked complete before the choice, so the outcome does not depend on the
        // answer.
        GameManager.instance.user.task.AddTaskToComplete(this.taskData.id);
        ShowTaskChat(plotData.winMessage, women.id, plotData.twoChoice.confirmLabel, delegate ()
        {
            ShowTaskChat(plotData.twoChoice.confirmMessage, women.id, null, null, null, null, false, 1, true, delegate ()
            {
                MoveToPosition(women.fairyActionController, scene.playInitPos, OnAgreeJoin);
            });
        }, plotData.twoChoice.cancelLabel, delegate ()
        {
            ShowTaskChat(plotData.twoChoice.cancelMessage, women.id, null, null, null, null, false, 1, true, delegate ()
            {
                MoveToPosition(women.fairyActionController, scene.enemyInitPos, OnRefuseJoin);
            });
        }, false);
    }

    private void ShowPlotAndEnterBattle()
    {
        ShowTaskChat(plotData.plotMessage, enemy.id, plotData.choice.confirmLabel, delegate ()
        {
            // The enemy turns to face the character before the battle starts with this event
            // passed along.
            enemy.fairyActionController.ChangeFaceDirection();
            enemy.fairyActionController.StartIdle();
            exploreController.EnterBattle(cha, enemy, this);
        }, plotData.choice.cancelLabel, delegate ()
        {
            // Declining skips the battle and ends exploration outright.
            exploreController.ResumeExplore();
            exploreController.isEventing = false;
            exploreController.OnExploreOver();
        }, false, 1, false);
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
            ShowPlotAndEnterBattle();
        }
    }

    public void OnRefuseJoin()
    {
        exploreController.ResumeExplore();
        exploreController.isEventing = false;
    }

    public void OnAgreeJoin()
    {
        // Calls the base reward directly because this class's override is empty, so rewards come
        // only when she agrees to join.
        base.OnCompleteEventGitReward();
        exploreController.ResumeExplore();
        exploreController.isEventing = false;
    }

    /// <summary>
    /// Left empty so that any other call to the reward hook on this event grants nothing.
    /// </summary>
    public override void OnCompleteEventGitReward()
    {
    }
}
