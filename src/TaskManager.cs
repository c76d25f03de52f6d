/*
 * Tracks task state as three lists of task IDs: in progress, complete, and waiting to complete. It
 * picks tasks from GameDataManager's taskDataDic that may be offered now and shows task dialogs.
 * FilterTask is the common check before any task is offered. At hour 9, OnEndDayAction offers AVP
 * tasks through a confirm/cancel chat, and those tasks are finished at home once the inventory
 * holds the demanded items. The lists are saved to and loaded from JSON through TaskManager_s.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class TaskManager:ISerializeData
{
	public List<int> progressTask =  new List<int>();
	public List<int> completeTask = new List<int>();
	public List<int> willCompleteTask = new List<int>();

	public TaskManager()
	{
	}

	Dictionary<int , TaskData> dts
	{
		get{
			return  GameDataManager.instance.taskDataDic;
		}
	}

	public void AddTaskToProgress(int id)
	{
		progressTask.Add(id);
	}

	public void AddTaskToComplete(int id)
	{
		// List.Remove drops only the first match and does nothing when the ID is absent. This
		// works whether or not the task was ever started.
		progressTask.Remove(id);
		willCompleteTask.Remove (id);
		completeTask.Add(id);
	}

	public bool isCompleteTask(int taskId)
	{
		return completeTask.Contains (taskId);
	}

	/// <summary>
	/// Collects expel tasks that pass FilterTask, groups them by taskType and returns one random ID
	/// per type. A negative taskPoint excludes the ruin with that absolute ID, a positive one
	/// allows only that ruin, and 0 allows any ruin. For example, with ruineId 3, points -3 and 5
	/// are skipped, while -4, 0 and 3 are kept.
	/// </summary>
	public List<int> GetExpelTaskId(int ruineId)
	{
		var source = dts.Values.Where (dt => dt.isExpelTask).ToList ();
		var dic = new Dictionary<int,List<TaskData>> ();
		foreach(var dt in source)
		{

			if(dt.taskPoint < 0 && Math.Abs (dt.taskPoint) == ruineId)
				continue;

			if(dt.taskPoint > 0 && dt.taskPoint != ruineId)
				continue;

			if (FilterTask (dt)) {
				if(!dic.ContainsKey (dt.taskType))
					dic.Add (dt.taskType , new List<TaskData>());
				dic [dt.taskType].Add (dt);
			}
		}
		var ids = new List<int> ();
		foreach(var ts in dic)
		{
			ids.Add (ts.Value [UnityEngine.Random.Range (0 , ts.Value.Count)].id);
		}
		return ids;
	}
				
	public void AttempDiscardTask(int discardId, int demanCount , int point)
	{
		// Only the first in-progress task that accepts this discard is marked. The method returns
		// there, even when that task was already marked.
		foreach (var pt in progressTask.Select(id => GameDataManager.instance.taskDataDic [id]).ToList()) {
			if (pt.isCompleteDiscard (discardId , demanCount , point)) {	
				if (isWillComplete (pt.id))
					return;
				willCompleteTask.Add (pt.id);
				return;
			}
		}
	}

	/// <summary>
	/// A task already in progress for this ruin wins over a new one. Otherwise the first offerable,
	/// uncompleted task for the ruin is returned, and 0 means none was found.
	/// </summary>
	public int MoveToRuines(int ruinesID )
	{
		foreach(var dt  in progressTask.Select(id => GameDataManager.instance.taskDataDic [id]).ToList())
		{
			if(dt.taskPoint == ruinesID)
			{
				return dt.id;
			}
		}

		foreach(var dt in dts.Values.ToList()  )
		{
			if(dt.taskPoint == ruinesID && !isCompleteTask(dt.id) && FilterTask (dt))
			{
				return dt.id;
			}
		}
		return 0;
	}


	public void OnEndDayAction()
	{
		// Runs only at hour 9. Tasks whose taskPoint is 99 are offered as AVP tasks. Offering one
		// returns early, so at most one is offered that day and the completion check is skipped.
		if (GameManager.instance.user.currentHour != 9)
			return;

		// 检测可发布的avp任务
		foreach (var dt in dts.Values.ToList()) {
			if (dt.taskPoint == 99 && FilterTask (dt)) {
				AddTaskForAVP (dt);
				return;
			}
		}

		// 检测有没有已经做完的AVP任务
		ProcessAVPTask ();
	}

	// 尝试完成avp任务
	public void AttempCompleteAVPTask()
	{
		ProcessAVPTask ();
	}

	/// <summary>
	/// For each in-progress AVP task, this shows the completion chat when enough demandTaskItemId
	/// items are held; that chat's callback grants the rewards and completes the task. Otherwise it
	/// shows the progress chat.
	/// </summary>
	void ProcessAVPTask()
	{
		foreach(var id in progressTask)
		{
			var td = GameDataManager.instance.taskDataDic [id];
			if (td.isAvp) {
				if (GameManager.instance.inventory.getItemCountById (td.demandTaskItemId) >= td.demandTaskItemCount)
					ShowAVPTaskChat (td.plotData.completeMessage, td.modelId, null, null, null, null, true, 1.0f, true, ()=>{CompleteTaskInHome(td);});
				else
					ShowAVPTaskChat (td.plotData.progressMessage, td.modelId);
			}
		}
	}

	// 家里直接完成的任务
	void CompleteTaskInHome(TaskData taskData)
	{
		// Counts are matched to IDs by index, so rewardItemCounts needs at least as many entries
		// as rewardItemIds.
		for(var i = 0 ; i < taskData.rewardItemIds.Count ; i++)
		{
			var itemId = taskData.rewardItemIds [i];
			var itemCount = taskData.rewardItemCounts [i];
			GameManager.instance.inventory.CreateItem (itemId , itemCount);
		}
		AddTaskToComplete (taskData.id);
	}

	public int LongTimeInExplore()
	{
		foreach(var dt in dts.Values.ToList()  )
		{
			// Returns the first task with taskPoint 0 that is not done yet and may be offered now.
			if(dt.taskPoint == 0 && !isCompleteTask(dt.id) && FilterTask (dt))
			{
				return dt.id;
			}
		}
		return 0;
	}

	/// <summary>
	/// Confirming shows the confirm message with the task's notice image and puts the task in
	/// progress. Cancelling only shows the cancel message.
	/// </summary>
	public void AddTaskForAVP(TaskData taskData)
	{	
		// 发布该任务
		ShowAVPTaskChat (

			taskData.plotData.plotMessage
			, taskData.modelId
			,taskData.plotData.choice.confirmLabel 

			, ()=> {
			    
			    var confirmMessage = taskData.plotData.choice.confirmMessage;
			    
			    var confirmImageId = taskData.noticeImgId;
			    ShowAVPTaskChat(confirmMessage , taskData.modelId , null , null ,null , null , true , 1.0f ,true , null , confirmImageId);

				AddTaskToProgress(taskData.id);
			}

			,taskData.plotData.choice.cancelLabel

			,()=>{
				
			    var cancelMessage = taskData.plotData.choice.cancelMessage;
			    ShowAVPTaskChat(cancelMessage , taskData.modelId);
			
			}
		);
	}


	/// <summary>
	/// A task can be offered only if all of these hold: it is neither complete nor in progress; its
	/// demandShuttleType fits the season (1 is refused after winter, 2 before it); the current day
	/// has reached demandDay; and any required in-progress or complete task holds. A value of 0
	/// turns off each demand.
	/// </summary>
	bool FilterTask(TaskData dt)
	{
		if (isCompleteTask (dt.id) || isProgressTask (dt.id))
			return false;
		if (GameManager.instance.user.isWinterAfter && dt.demandShuttleType == 1 || !GameManager.instance.user.isWinterAfter && dt.demandShuttleType == 2)
			return false;
		if (dt.demandDay != 0 && GameManager.instance.user.currentDay < dt.demandDay)
			return false;
		if (dt.demandProgressTaskId != 0 && !isProgressTask (dt.demandProgressTaskId))
			return false;
		if (dt.demandCompleteTaskId != 0 && !isCompleteTask (dt.demandCompleteTaskId))
			return false;
		return true;
	}

	public bool isProgressTask(int id)
	{
		return progressTask.Contains (id);
	}

	public bool isWillComplete(int id)
	{
		return willCompleteTask.Contains (id);
	}

	public string SerializValue()
	{
		return JsonUtility.ToJson (new TaskManager_s (this)) ;
	}

	public void  DeSerializValue(string value)
	{
		if(value == null)
			return ;

		var taskManager_s  = JsonUtility.FromJson<TaskManager_s>(value);
		completeTask = taskManager_s.completeTask;
		progressTask = taskManager_s.progressTask;
		willCompleteTask = taskManager_s.willCompleteTask;
	}

	/// <summary>
	/// Counts task types in which every task is complete, checking each type once. For example, a
	/// type with tasks 1, 2 and 3 counts only when all three are complete.
	/// </summary>
	public int GetCompleteMissionNumByCompleteTask()
	{
		var num = 0;
		var temlist = new List<int> ();
		foreach(var id in completeTask)
		{
			var type = dts [id].taskType;
			if (temlist.Contains (type))
				continue;

			temlist.Add (type);
			var temTaskdata = dts.Values.Where (dt => dt.taskType == type).Select (dt => dt.id).ToList();
			var temCompleteData = temTaskdata.Where (i => isCompleteTask (i)).ToList();

			if (temTaskdata.Count == temCompleteData.Count) {
				num += 1;
			}
		}
		return num;
	}

	/// <summary>
	/// Shows the A VP task chat.
	/// </summary>
	/// <param name="message">消息.</param>
	/// <param name="modelId">调用角色.</param>
	/// <param name="confirmLabel">Confirm label.</param>
	/// <param name="confirm">Confirm.</param>
	/// <param name="cancelLabel">Cancel label.</param>
	/// <param name="cancel">Cancel.</param>
	/// <param name="isLeft">If set to <c>true</c> is left.</param>
	/// <param name="iconScale">Icon scale.</param>
	/// <param name="showMask">If set to <c>true</c> show mask.</param>
	/// <param name="callBack">Call back.</param>

	void ShowAVPTaskChat(string message , int modelId , string confirmLabel = null , Action confirm = null ,
		string cancelLabel=null , Action cancel=null , bool isLeft=true , float iconScale=1.0f , bool showMask=true , Action callBack=null , string noticeImageId = "")
	{
		// If either label is missing, the chat is shown as given. With both labels, each button
		// also records its label through AddHomeTaskRequestResult, but only when its action is
		// non-null.
		if (string.IsNullOrEmpty (confirmLabel) || string.IsNullOrEmpty (cancelLabel)) {
			ShowTaskChat(message , modelId , confirmLabel , confirm , cancelLabel , cancel , isLeft , iconScale , showMask , callBack , noticeImageId);
		} else {
			ShowTaskChat (message , modelId , confirmLabel , () => {
			if(confirm!=null)
			{
				GameManager.instance.user.noteManager.AddHomeTaskRequestResult(confirmLabel , true); 
				confirm ();
			}
		} , cancelLabel , () => {
			if(cancel!=null)
			{
				GameManager.instance.user.noteManager.AddHomeTaskRequestResult(cancelLabel , true);
				cancel ();
			}
		} , isLeft , iconScale , showMask , callBack , noticeImageId);
		}

		// Add Note
		GameManager.instance.noteManager.AddHomeHistory (message , modelId,noticeImageId);
	}

	public static void ShowTaskChat(string message , int modelId , string confirmLabel = null , Action confirm = null ,
		string cancelLabel=null , Action cancel=null , bool isLeft=true , float iconScale=1.0f , bool showMask=true , Action callBack=null , string imageId = "")
	{
		Watchdog.Log (message + "\t" + modelId + "\t" + GameDataManager.instance.chaNameDic.Count);
		// Indexing chaNameDic throws if modelId has no entry. The icon name pads modelId to three
		// digits, so 7 gives NO_007.
		var name = GameDataManager.instance.chaNameDic [modelId].GetName();
		var icon = string.Format("NO_{0:D3}" , modelId); 
		var dict = new Dictionary<string , System.Object> ();
		dict.Add ("message" , message);
		dict.Add ("icon" , icon);
		dict.Add ("iconName" , name);
		dict.Add ("onConfirmLabel" ,confirmLabel);
		dict.Add ("onCancelLabel" , cancelLabel);
		dict.Add ("onConfirm" , confirm);
		dict.Add ("onCancel" , cancel);
		dict.Add ("isLeft" , isLeft);
		dict.Add ("iconScale" , iconScale);
		dict.Add ("shouldShowMask" , showMask);
		dict.Add ("callBack" , callBack);
		dict.Add ("Clue_ID" , imageId);
		UIController.instance.Show<CharaDialogView> (new object[]{dict});
	}
}
