/*
 * A thought bubble over a character that shows a given icon, the chosen desk's icon or "Build".
 * Init stores the character, finds the "Bg" child, sets the side from the character's facing, aims
 * the follower, hides the bubble and registers for alpha changes. Clear unregisters it and
 * destroys the bubble. Show places the bubble once beside the character and can start a delayed
 * fade-out through Hide.
 */
using UnityEngine;

public class ThinkWidget : MonoBehaviour,IAlphaChange
{
    [HideInInspector]
    public Character cha;
    public UISprite icon;
    public FollowGameObject follow;
    public UIWidget widget;

    Transform bg;
    /// <summary>
    /// This stays zero until Refresh runs, and in that case Show falls back to a default offset.
    /// </summary>
    Vector3 PosVec = Vector3.zero;

    public void Init(Character cha)
    {
        this.cha = cha;
        bg = transform.Find("Bg");

        Refresh();

        follow.SetAim(cha.actionController.gameObject);
        Hide();


        GameManager.instance.RegisterAlphaChange(this);
    }

    public void ChangeAlpha(float alpha)
    {
        // While hidden, alpha changes are ignored, and Show sets alpha to 1 anyway.
        if (gameObject.activeSelf)
            widget.alpha = alpha;
    }

    public void Refresh()
    {
        // Facing "l" puts the bubble on +x with Bg unflipped. Any other direction puts it on -x
        // with Bg mirrored on x.
        if (cha.actionController.GetDirection() == "l")
        {
            follow.SetMovePos(new Vector3(1, 3.2f, 0));
            bg.localScale = new Vector3(1, 1, 1);
            PosVec = new Vector3(1, 3.2f, 0);
        }
        else
        {
            follow.SetMovePos(new Vector3(-1, 3.2f, 0));
            bg.localScale = new Vector3(-1, 1, 1);
            PosVec = new Vector3(-1, 3.2f, 0);
        }
    }

    public void Clear()
    {
        GameManager.instance.RemoveRegisterAlphaChange(this);
        UnityEngine.Object.Destroy(gameObject);
    }

    public void Hide(float fadeDelay = 0)
    {
        if (fadeDelay > 0)
        {
            // Any earlier tween on the widget is stopped first, so two fades never run at once.
            // The fade's completion deactivates the bubble.
            iTween.Stop(widget.gameObject);
            TweenCenter.ChangeAlpha(widget, fadeDelay, 0.1f, 1, 0, (obj) => { gameObject.SetActive(false); });
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Without an explicit icon, it needs a chosen desk. It shows the desk icon only while the desk
    /// is in recess and not resolving, creating or pending; otherwise it shows "Build". The
    /// desk-icon branch leaves the previous icon scale. A positive fadeDelay starts a fade-out right after
    /// showing.
    /// </summary>
    public void Show(float fadeDelay = 0, string icon = "")
    {
        // These early returns happen before any change, so a bubble that is already visible keeps
        // its old icon.
        if (cha.chooseDesk == null && icon == string.Empty)
            return;

        if (cha.isUseConsumeItem)
            return;

        // The position is set once here, not every frame.
        if(PosVec == Vector3.zero )
            FollowGameObject.Follow(cha.actionController.gameObject, gameObject, new Vector3(1.2f, 3.2f, 0));
        else
            FollowGameObject.Follow(cha.actionController.gameObject, gameObject, PosVec);

        if (icon != string.Empty)
        {
            this.icon.spriteName = icon;
            this.icon.transform.localScale = Vector3.one * 0.8f;
        }
        else if (!cha.chooseDesk.isResolveState && !cha.chooseDesk.isCreateState && !cha.chooseDesk.isPending && cha.chooseDesk.isRecess)
        {
            this.icon.spriteName = "Desk_" + cha.chooseDesk.deskId; 
        }
        else
        {
            this.icon.spriteName = "Build";
            this.icon.transform.localScale = Vector3.one * 1.2f;
        }

        gameObject.SetActive(true);
        // Alpha is forced to 1 whatever the last ChangeAlpha value was.
        widget.alpha = 1;

        if (fadeDelay > 0)
        {
            Hide(fadeDelay);
        }
    }
}
