/*
 * Plays the action directly, without looping and whatever playLoop is, while the desk's inventory
 * is shown; otherwise it restarts a repeater that fires every 4 seconds with no practical limit on
 * repeats. Start creates the repeater and finds the Desk, so any other member needs Start to have
 * run.
 */
using UnityEngine;

public class RepeaterActionController : BaseActionController
{
	private Repeater rpt;

	// 是否循环播放
	bool loop;

	Desk desk;

	private void Start()
	{
		rpt = Repeater.Create (this.gameObject, "RepeaterActionController");
		rpt =Repeater.Create(this.gameObject,"DayRepeat");
		rpt.repeatCount = int.MaxValue;
		rpt.repeatInterval = 4;
		rpt.onTrigger = OnRepeater;

		desk = GetComponent<Desk> ();
	}

	public void PauseAction(){
		rpt.Pause ();
	}

	public void ResumeAction(){
		rpt.Resume ();
	}

	public override void StopAction ()
	{
		rpt.Reset ();
		base.StopAction ();
	}

	public override void StartAction (ActionType type, bool playLoop = false)
	{
		if (desk.isShowInventory) {
			base.StartAction (type, false);
		} else {
			rpt.Reset ();
			rpt.Run ();
		}
	}

	private void OnRepeater(int count,Repeater rpt)
	{
		if (!GameManager.instance.isRun || !desk.isBuildState) {
			return;
		}
	}
}
