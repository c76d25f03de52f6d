/*
 * Animates a loading caption by appending a cycling run of dots while the view is shown.
 */
using UnityEngine;

public class LoadingView : UIView
{
	public UILabel lblCaption;
	private int counter = 0;
	public int dotCount = 5;

	private string title = "Loading";

	public override void OnShowSetup(params object[] obj)
	{
		Reset();
	}

	protected override void OnShowDone()
	{

		InvokeRepeating("LoopDot", 0.7f, 0.25f);
	}
	
	protected override void OnHideDone()
	{
		CancelInvoke("LoopDot");
	}
	
	private void Reset()
	{
		counter = 0;
		lblCaption.text = title;
	}
	
	private void LoopDot()
	{
		// With dotCount 5, counter runs from 0 to 5, giving 7 to 12 dots before it wraps.
		counter %= dotCount + 1;
		lblCaption.text = title + string.Empty.PadRight(7 + counter, '.');
		counter++;
	}
}
