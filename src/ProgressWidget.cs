/*
 * A progress bar that follows a desk, headed by the icon of the desk's planned item. Enabling
 * registers it with GameManager for progress and alpha updates, and disabling or Clear removes it.
 * SetDesk must come before Show. Show sets the icon, empties the fill, places the bar and applies
 * alpha based on the camera's lastAlpha, and Update keeps it following.
 */
using UnityEngine;

public class ProgressWidget : MonoBehaviour , IAlphaChange
{
    public UIWidget widget;
    public UISprite progressSprite;
    public UISprite headSprite;
    public Vector3 offect;

    public bool testMode = false;

    private GameObject targetObj;

    private Desk desk;

    private int startTime;
    private int actionTotalTime;
    void OnEnable()
    {
        GameManager.instance.RegisterProgressBar(this);
        GameManager.instance.RegisterAlphaChange(this);
    }

    void OnDisable()
    {
        GameManager.instance.RemoveRegisterProgressBar(this);
        GameManager.instance.RemoveRegisterAlphaChange(this);
    }

    public void Clear()
    {
        GameManager.instance.RemoveRegisterProgressBar(this);
        GameManager.instance.RemoveRegisterAlphaChange(this);
        UnityEngine.Object.Destroy(gameObject);
    }

    public void SetDesk(Desk desk)
    {
        this.desk = desk;
        targetObj = desk.gameObject;
    }

    public void Show()
    {
        InitSprite(desk.planItem.Icon());
        // This fixed height above the desk is applied again on every Update.
        offect = new Vector3(0, 2.7f, 0);

        SetPosition();
        // The camera's value is inverted, so a lastAlpha of 0.3 gives 0.7.
        ChangeAlpha(1 - CameraController.instance.lastAlpha);
    }

    void InitSprite(string headIconName)
    {
        gameObject.SetActive(true);
        headSprite.spriteName = headIconName;
        progressSprite.fillAmount = 0;
    }

    public void SetProgress(float progress)
    {
        progressSprite.fillAmount = progress;
    }

    public void ChangeAlpha(float alpha)
    {
        // Values outside 0–1 are ignored. During explore the bar is made invisible but stays
        // registered.
        if(alpha >1 || alpha <0)
        return;

        if (GameManager.instance.exploreController.isExplore)
            alpha = 0;

        widget.alpha = alpha;
    }

    public void HideProgressBar(bool enable = false)
    {
        // The default false hides the bar, which triggers OnDisable and unregisters it. Passing
        // true shows it again.
        gameObject.SetActive(enable);
    }

    void SetPosition()
    {
        if (targetObj == null)
            return;

        FollowGameObject.Follow(targetObj, gameObject, offect);
    }

	void Update()
	{
		SetPosition();
	}
}
