using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A character speaking to the player over the current view: head icon on the left or right, name,
/// message and up to two choices; with no choice a tap goes on. The chosen action and then callBack
/// run once the dialog has closed, so either may open the next line. A line with a clue offers a
/// button that shows the clue picture.
///
/// Shown with one dictionary: message, icon, iconName, iconScale, isLeft, onConfirmLabel, onConfirm,
/// onCancelLabel, onCancel, shouldShowMask, callBack, Clue_ID.
/// </summary>
public class CharaDialogView : UIView
{
    public UILabel messageLabel;
    public UILabel nameLabel;
    public UISprite leftIcon;
    public UISprite rightIcon;
    public GameObject confirmBtn;
    public UILabel confirmLabel;
    public GameObject cancelBtn;
    public UILabel cancelLabel;
    public GameObject clueBtn;
    public UISprite mask;

    private Action onConfirm;
    private Action onCancel;
    private Action callBack;
    private string clueId;
    private Action closeAction;
    private Action closeCallBack;

    protected override void OnAwake()
    {
        base.OnAwake();
        // The dialog opens over the current view and leaves it in place.
        keepOnScreenIfOtherUiOpen = true;
    }

    public override void OnShowSetup(params object[] obj)
    {
        IDictionary dict = (IDictionary)obj[0];
        string iconName = PublicDialogView.GetValue(dict, "icon", string.Empty);
        float iconScale = PublicDialogView.GetValue(dict, "iconScale", 1f);
        bool isLeft = PublicDialogView.GetValue(dict, "isLeft", true);
        string confirmText = PublicDialogView.GetValue<string>(dict, "onConfirmLabel", null);
        string cancelText = PublicDialogView.GetValue<string>(dict, "onCancelLabel", null);
        onConfirm = PublicDialogView.GetValue<Action>(dict, "onConfirm", null);
        onCancel = PublicDialogView.GetValue<Action>(dict, "onCancel", null);
        callBack = PublicDialogView.GetValue<Action>(dict, "callBack", null);
        clueId = PublicDialogView.GetValue(dict, "Clue_ID", string.Empty);

        messageLabel.text = PublicDialogView.GetValue(dict, "message", string.Empty);
        nameLabel.text = PublicDialogView.GetValue(dict, "iconName", string.Empty);

        UISprite icon = isLeft ? leftIcon : rightIcon;
        leftIcon.gameObject.SetActive(isLeft);
        rightIcon.gameObject.SetActive(!isLeft);
        icon.spriteName = iconName;
        icon.transform.localScale = Vector3.one * iconScale;

        confirmBtn.SetActive(!string.IsNullOrEmpty(confirmText));
        confirmLabel.text = confirmText ?? string.Empty;
        cancelBtn.SetActive(!string.IsNullOrEmpty(cancelText));
        cancelLabel.text = cancelText ?? string.Empty;
        clueBtn.SetActive(!string.IsNullOrEmpty(clueId));

        mask.gameObject.SetActive(PublicDialogView.GetValue(dict, "shouldShowMask", true));
    }

    public override void OnBackPressed()
    {
        if (cancelBtn.activeSelf)
        {
            OnClickCancel();
        }
        else
        {
            OnClickConfirm();
        }
    }

    /// <summary>
    /// The confirm choice, or the tap that goes on when there is no choice.
    /// </summary>
    public void OnClickConfirm()
    {
        Close(onConfirm);
    }

    public void OnClickCancel()
    {
        Close(onCancel);
    }

    public void OnClickClue()
    {
        if (!CanClick || string.IsNullOrEmpty(clueId))
        {
            return;
        }
        var clue = new System.Collections.Generic.Dictionary<string, object>();
        clue.Add("Texture_Id", "NO_" + clueId);
        clue.Add("ShowMask", true);
        UIController.instance.Show<ShowClueView>(new object[] { clue });
    }

    private void Close(Action action)
    {
        if (!CanClick)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_bubble);
        closeAction = action;
        closeCallBack = callBack;
        onConfirm = null;
        onCancel = null;
        callBack = null;
        UIController.instance.Hide<CharaDialogView>();
    }

    protected override void OnHideDone()
    {
        base.OnHideDone();
        Action action = closeAction;
        Action after = closeCallBack;
        closeAction = null;
        closeCallBack = null;
        if (action != null)
        {
            action();
        }
        if (after != null)
        {
            after();
        }
    }
}
