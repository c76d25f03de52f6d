/// <summary>
/// The helper robot's help page, opened by tapping the robot in the yard; closing it returns to the
/// home page.
/// </summary>
public class AvpHelpView : UIView
{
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
        UIController.instance.Show<HomePageView>();
    }
}
