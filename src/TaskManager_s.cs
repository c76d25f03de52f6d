/*
 * Save form of the task manager's in-progress, completed and about-to-complete task id lists; it
 * holds the same list objects rather than copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskManager_s {

	public List<int> progressTask = new List<int> ();
	public List<int> completeTask = new List<int>();
	public List<int> willCompleteTask = new List<int> ();

	public TaskManager_s(TaskManager tsk){
		progressTask = tsk.progressTask;
		completeTask = tsk.completeTask;
		willCompleteTask = tsk.willCompleteTask;
	}
}
