/*
 * Fills a shared dialog from one dictionary or from positional arguments, then shows or hides its
 * icon, buttons, mask and the gift, ticket and shortage panels from those values. OnShowSetup
 * keeps the confirm and cancel actions. Close moves the chosen one into closeAction, clears both
 * and hides the view. OnHideDone runs it only once the hide is done.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The shared message box over the current view: a message, an optional icon, a confirm button and,
/// when a cancel action or label is given, a cancel button. Gift, ticket-use and ticket-shortage
/// dialogs add their own panel. The chosen action runs once the box has closed, so it may open the
/// box again.
///
/// Shown either with one dictionary (keys message, icon, iconScale, onConfirmLabel, onConfirm,
/// onCancelLabel, onCancel, shouldShowMask, dialogType, GiftNum, shuttleToDay, NotEnough) or with
/// (message[, icon[, onConfirm[, onCancel[, iconScale]]]]).
/// </summary>
public class PublicDialogView : UIView
{
    public enum DialogType
    {
        Gift,
        UseTimeTicket,
        TimeTicketNotEnough
    }

    public UILabel messageLabel;
    public UISprite icon;
    public GameObject confirmBtn;
    public UILabel confirmLabel;
    public GameObject cancelBtn;
    public UILabel cancelLabel;
    public UISprite mask;

    public GameObject giftGroup;
    public UILabel giftNumLabel;

    public GameObject ticketGroup;
    public UILabel ticketCountLabel;
    public UILabel shuttleDayLabel;

    public GameObject notEnoughGroup;
    public UILabel notEnoughLabel;

    private Action onConfirm;
    private Action onCancel;
    private Action closeAction;

    protected override void OnAwake()
    {
        base.OnAwake();
        // The box opens over the current view and leaves it in place.
        keepOnScreenIfOtherUiOpen = true;
    }

    public override void OnShowSetup(params object[] obj)
    {
        string message = string.Empty;
        string iconName = string.Empty;
        float iconScale = 1f;
        string confirmText = null;
        string cancelText = null;
        bool shouldShowMask = false;
        // Tracked on its own because dialogType defaults to Gift; without it, every dictionary
        // dialog would show the gift panel.
        bool hasDialogType = false;
        DialogType dialogType = DialogType.Gift;
        string giftNum = string.Empty;
        int shuttleToDay = 0;
        string notEnough = string.Empty;

        // A first argument that is not a dictionary, such as a message string, makes this null, so
        // the positional form is read instead.
        IDictionary dict = obj.Length > 0 ? obj[0] as IDictionary : null;
        if (dict != null)
        {
            message = GetValue(dict, "message", string.Empty);
            iconName = GetValue(dict, "icon", string.Empty);
            iconScale = GetValue(dict, "iconScale", 1f);
            confirmText = GetValue<string>(dict, "onConfirmLabel", null);
            onConfirm = GetValue<Action>(dict, "onConfirm", null);
            cancelText = GetValue<string>(dict, "onCancelLabel", null);
            onCancel = GetValue<Action>(dict, "onCancel", null);
            shouldShowMask = GetValue(dict, "shouldShowMask", false);
            hasDialogType = dict.Contains("dialogType");
            dialogType = GetValue(dict, "dialogType", DialogType.Gift);
            giftNum = GetValue(dict, "GiftNum", string.Empty);
            shuttleToDay = GetValue(dict, "shuttleToDay", 0);
            notEnough = GetValue(dict, "NotEnough", string.Empty);
        }
        else
        {
            message = ParseParams(obj, 0, string.Empty);
            iconName = ParseParams(obj, 1, string.Empty);
            onConfirm = ParseParams<Action>(obj, 2, null);
            onCancel = ParseParams<Action>(obj, 3, null);
            iconScale = ParseParams(obj, 4, 1f);
        }

        messageLabel.text = message;

        // The sprite name is still assigned when empty; only the icon's visibility depends on it.
        icon.gameObject.SetActive(!string.IsNullOrEmpty(iconName));
        icon.spriteName = iconName;
        icon.transform.localScale = Vector3.one * iconScale;

        confirmBtn.SetActive(true);
        confirmLabel.text = string.IsNullOrEmpty(confirmText) ? Common.L("UI_Sure") : confirmText;
        // A cancel label with no cancel action still shows the button, and pressing it closes the
        // box with no action run.
        bool hasCancel = onCancel != null || !string.IsNullOrEmpty(cancelText);
        cancelBtn.SetActive(hasCancel);
        cancelLabel.text = string.IsNullOrEmpty(cancelText) ? Common.L("UI_Cancel") : cancelText;

        mask.gameObject.SetActive(shouldShowMask);

        giftGroup.SetActive(hasDialogType && dialogType == DialogType.Gift);
        giftNumLabel.text = giftNum;

        bool isUseTicket = hasDialogType && dialogType == DialogType.UseTimeTicket;
        ticketGroup.SetActive(isUseTicket);
        // The count is read from GameReach each time the use-ticket dialog opens. The day label is
        // filled whenever shuttleToDay is above 0, even outside that dialog; with the default 0 it
        // stays empty.
        ticketCountLabel.text = isUseTicket ? GameReach.instance.GetShuttleCount().ToString() : string.Empty;
        shuttleDayLabel.text = shuttleToDay > 0 ? Common.GetDayStr("NoteView_1", shuttleToDay) : string.Empty;

        notEnoughGroup.SetActive(hasDialogType && dialogType == DialogType.TimeTicketNotEnough);
        notEnoughLabel.text = notEnough;
    }

    public override void OnBackPressed()
    {
        // Back acts as cancel when the cancel button shows, else as confirm, so a box with only a
        // confirm button still runs its confirm action.
        if (cancelBtn.activeSelf)
        {
            OnClickCancel();
        }
        else
        {
            OnClickConfirm();
        }
    }

    public void OnClickConfirm()
    {
        Close(onConfirm);
    }

    public void OnClickCancel()
    {
        Close(onCancel);
    }

    private void Close(Action action)
    {
        // A refused click leaves both stored actions in place for a later click.
        if (!CanClick)
        {
            return;
        }
        closeAction = action;
        onConfirm = null;
        onCancel = null;
        UIController.instance.Hide<PublicDialogView>();
    }

    protected override void OnHideDone()
    {
        base.OnHideDone();
        // closeAction is cleared before the call. An action that reopens the box and is closed
        // again sets a new closeAction, which is then not wiped.
        Action action = closeAction;
        closeAction = null;
        if (action != null)
        {
            action();
        }
    }

    public static T GetValue<T>(IDictionary dict, string key, T defaultValue)
    {
        // The type test sends a value of another type to the default. For example, iconScale
        // stored as the int 2 yields 1f, because a boxed int is not a float; a null value also
        // yields the default.
        if (dict.Contains(key) && dict[key] is T)
        {
            return (T)dict[key];
        }
        return defaultValue;
    }
}
