/*
 * Shows a speech bubble above a fairy, sized to its text, with optional confirm and cancel
 * buttons. Init must run first, because it caches the UIWidget and aims the follower, and every
 * Show path uses both. Show by chat id looks up the text and passes it to the string Show. That
 * method drops the earlier callbacks and timer, resizes the background, and then waits for a
 * button click. When no callback is given, it instead fades and hides itself on a timer. By
 * default each shown text is also added to the home history.
 */
using UnityEngine;
using System;

public class BubbleWidget : MonoBehaviour
{
    [HideInInspector]
    public Fairy fairy;

    public UILabel lblText;
    public FollowGameObject follow;
    public GameObject btnConfirm;
    public GameObject btnCancel;
    public UIWidget bgWidget;
    public UIWidget labelWidget;

    private UIWidget widget;

    public System.Action confirm;
    public System.Action cancel;

    // Use this for initialization
    public void Init(Fairy fairy)
    {
        this.fairy = fairy;
        Hide();

        widget = GetComponent<UIWidget>();

        follow.SetAim(fairy.fairyActionController.gameObject);
        follow.SetMovePos(new Vector3(0.5f, 2.5f, 0f));
    }

    [ContextMenu("Test")]
    public void Test()
    {
        SetChat("We offer som");
    }

    void SetChat(string str)
    {
        lblText.text = str;
        // The label height is counted in 22-pixel lines, and each line after the first adds 27.5
        // to a base of 66, truncated. For example, height 66 gives 3 lines, so 66 + (int)(22 * 2 *
        // 1.25) = 121.
        int line = lblText.height / 22;
        bgWidget.height = 66 + (int)(22 * (line - 1) * 1.25f);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        follow.enabled = false;
    }

    public void Reset()
    {
        confirm = null;
        cancel = null;

		// Show calls this before each new text, so the callbacks from the previous bubble are
		// cleared and the timer that an earlier Show registered on this object is stopped.
		Timer.Stop(this.gameObject, string.Empty);
    }

    public void Show(int chatId,System.Action confirm = null, System.Action cancel = null)
    {
        // An unknown id shows nothing. Id 0 returns quietly, and any other missing id logs an
        // error.
        if (!GameDataManager.instance.chatDataDic.ContainsKey(chatId))
        {
            if (chatId != 0)
                Debug.LogError("Not Find chatId  : " + chatId);
            return;
        }
        Show(GameDataManager.instance.chatDataDic[chatId].task, confirm, cancel,2.5f,null,true);
    }


    public void ShowByTime(string str, float time, System.Action nextAction = null)
    {
        Show(str, null, null, time, nextAction, true);
    }

    public void Show(string str, System.Action confirm = null, System.Action cancel = null, float timer = 2.5f,System.Action nextAction = null,bool isHistroy = true)
    {
        Reset();

        SetChat(str);

        this.confirm = confirm;
        this.cancel = cancel;

        follow.enabled = true;
        follow.RefreshFollow();

        btnCancel.SetActive(cancel != null);
        btnConfirm.SetActive(confirm != null);

        if (cancel == null && confirm == null)
        {
            // With no buttons the bubble closes by itself, and the incoming timer value is
            // replaced by one derived from the text length: max(2, length / 10 + 1). For example,
            // 35 characters give 4 and 5 characters give 2.
            timer = Math.Max(2, str.Length /10 +1);

            Timer.RunTimer(this.gameObject, () =>
            {
                // The fade's completion callback hides the bubble first and then runs nextAction,
                // so nextAction may show another bubble.
                TweenCenter.ChangeAlpha(this.gameObject, 0.2f, (obj) => { }, (obj) => {
                    Hide();

                     if (nextAction != null)
                        nextAction();
                });
            }, timer);
        }

        // Alpha is set back to 1 each time, so a bubble that an earlier timed fade left
        // transparent shows fully again.
        widget.alpha = 1f;
        gameObject.SetActive(true);

        if (isHistroy)
            GameManager.instance.noteManager.AddHomeHistory(str,fairy.id,string.Empty);
    }

    public void OnClickConfirm()
    {
        AudioManager.PlaySFX(SoundID.UI_bubble);

        // Hiding happens before the callback runs, so a callback that calls Show again leaves the
        // new bubble visible.
        Hide();

        if (confirm != null)
        {
            confirm();

        }
    }

    public void OnClickCancel()
    {
        AudioManager.PlaySFX(SoundID.UI_bubble);
        Hide();

        if (cancel != null)
        {
            cancel();
        }
    }

    public void Clear()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Characters above code 127 count as width 2 and the rest as 1, and the total is divided by
    /// limit, rounding up. For example, "ab" plus one wide character with limit 3 gives len 4, so 4
    /// / 3 = 1, and the remainder adds a line for 2. Limit must not be zero.
    /// </summary>
    public static int Line(string value, int limit)
    {
        char[] valueChars = value.ToCharArray();
        int len = 0;
        foreach (char c in valueChars)
        {
            len += (c > 127) ? (2) : (1);
        }


        int line = len / limit;
        if (len % limit != 0)
            line += 1;

        return line;
    }
}
