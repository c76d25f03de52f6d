using UnityEngine;

/// <summary>
/// The page for a companion who has died: portrait, name and how they died. Closing it lets the
/// death manager show the next death or go back to play.
/// </summary>
public class DieView : UIView
{
    public UISprite head;
    public UILabel nameLabel;
    public UILabel descLabel;

    /// <summary>
    /// Everything is read here at once, because the character is cleared right after.
    /// </summary>
    public override void OnShowSetup(params object[] obj)
    {
        Character cha = (Character)obj[0];
        head.spriteName = cha.headIcon;
        nameLabel.text = cha.chaData.fullName;
        descLabel.text = cha.dieDesc;
    }

    public override void OnBackPressed()
    {
        OnClickConfirm();
    }

    public void OnClickConfirm()
    {
        if (!CanClick)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_close);
        GameManager.instance.deathManager.CheckDeath();
    }
}
