using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A clue picture over the current view, with an optional letter (a message signed with a name),
/// such as the note a character leaves behind. OnClose runs once the view has closed.
///
/// Shown with one dictionary: Texture_Id (the picture's sprite), Message, Name, OnClose, ShowMask.
/// </summary>
public class ShowClueView : UIView
{
    public UISprite clueSprite;
    public GameObject letterGroup;
    public UILabel messageLabel;
    public UILabel nameLabel;
    public UISprite mask;

    private Action onClose;
    private Action closeAction;

    protected override void OnAwake()
    {
        base.OnAwake();
        // The clue opens over the current view and leaves it in place.
        keepOnScreenIfOtherUiOpen = true;
    }

    public override void OnShowSetup(params object[] obj)
    {
        IDictionary dict = (IDictionary)obj[0];
        string message = PublicDialogView.GetValue(dict, "Message", string.Empty);
        clueSprite.spriteName = PublicDialogView.GetValue(dict, "Texture_Id", string.Empty);
        letterGroup.SetActive(!string.IsNullOrEmpty(message));
        messageLabel.text = message;
        nameLabel.text = PublicDialogView.GetValue(dict, "Name", string.Empty);
        mask.gameObject.SetActive(PublicDialogView.GetValue(dict, "ShowMask", false));
        onClose = PublicDialogView.GetValue<Action>(dict, "OnClose", null);
    }

    protected override void OnWillShow()
    {
        base.OnWillShow();
        AudioManager.PlaySFX(SoundID.UI_open);
    }

    public override void OnBackPressed()
    {
        OnClickClose();
    }

    public void OnClickClose()
    {
        if (!CanClick)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_close);
        closeAction = onClose;
        onClose = null;
        UIController.instance.Hide<ShowClueView>();
    }

    protected override void OnHideDone()
    {
        base.OnHideDone();
        Action action = closeAction;
        closeAction = null;
        if (action != null)
        {
            action();
        }
    }
}
