/*
 * Shows a hint message on a shared label. The static helpers look up a chat entry's task text,
 * optionally formatting it with a value, and pass it to the singleton instance. The instance fades
 * the widget in, then fades it out and deactivates it. Awake must run before any static call.
 */
using UnityEngine;

public class HintWidget : MonoBehaviour 
{
	public static HintWidget instance;

	private UIWidget widget;

	public UILabel UIL_hint;

	private string icon;

	private void Awake()
	{
		instance = this;
		Init();
	}

	#region 공개 함수
	public static void ShowHintWidget(int chatId, string value, float duration = 3f)
	{
		// chatId must be a key in chatDataDic, and value fills the task's {0} placeholder.
		ShowHintWidget(string.Format(GameDataManager.instance.chatDataDic[chatId].task, value), duration);
	}

	public static void ShowHintWidget (int chatId, float duration = 3f)
	{
		ShowHintWidget (GameDataManager.instance.chatDataDic [chatId].task, duration);
	}

	public static void ShowHintWidget(string msg, float duration = 3f)
	{
		instance.Show(msg, 1f);
	}
	#endregion

	private void Init()
	{
		widget = GetComponent<UIWidget>();
		// The widget starts inactive and transparent, so the first fade-in begins from zero.
		widget.gameObject.SetActive(false);
		widget.alpha = 0f;
	}

	public void Show (string message, float time)
	{
		// An empty message keeps the previous label text but still replays the fade.
		if (message != string.Empty)
		{
			UIL_hint.text = message;
		}

		ShowWidget();
	}

	private void ShowWidget()
	{
		// Stops this object's iTween animations so a repeated call restarts cleanly.
		iTween.Stop(gameObject);
		
		widget.gameObject.SetActive(true);
		TweenCenter.ValueTo(gameObject, 0f, 1f, 0.5f, 0f,
		                    (obj)=>{ widget.alpha = (float)obj; },
		                    (obj)=> HideWidget());
	}

	private void HideWidget()
	{
		TweenCenter.ValueTo(gameObject, 1f, 0f, 0.5f, 1.5f,
		                    (obj)=>{ widget.alpha = (float)obj; },
		                    (obj)=> { widget.gameObject.SetActive(false); });
	}
}
