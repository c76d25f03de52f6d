/*
 * Shows one character's portrait with an HP ring, four status badges, a job marker, and an
 * optional name and shadow. SetData lays out the badges, hands the character to the base class and
 * then calls Init, which runs Refresh. Refresh hides the widget for a missing or dead character;
 * otherwise it updates the head, HP, badge grades, blink flags and job marker. Head clicks and
 * ClickSceneCha events (after AddEvent) lead to GameManager.ChooseStageWidget unless a lock
 * applies. Update polls OnRelease each frame, so a long press can cancel the character's desk or
 * exploration.
 */
using System.Linq;
using UnityEngine;
using System;

public class StateWidget : BaseChaWidget, IEventHandler
{
    public enum StateIconType { None, Build }

    public UISprite head, hp, hpEffect;
    public StateWidgetStatusController sick, injury, hungry, mood;
    public UISprite arrowTop;
    public UISprite explore;
    public UISprite sickState, injuryState, moodState;
    /// <summary>
    /// Red used for the HP ring and its effect once hp is 15 or less.
    /// </summary>
    private static Color colorRed = new Color(0.859f, 0.0784f, 0.0784f);
    /// <summary>
    /// Shared by every StateWidget; while true, OnClickHead ignores all clicks.
    /// </summary>
    public static bool isLockStateWidget = false;
    /// <summary>
    /// Set by OnRelease during a long press and cleared after 0.1 s or by the next OnClickHead,
    /// which then returns without choosing, so a long press does not also select the character.
    /// </summary>
    private bool isCancel;
    public bool isLeadEffect = false;
    public const int MAX_GRADE = 3;
    public EffectsController recoverEffect;

    public UILabel UIL_chaName;
    public UISprite UIS_shadow;

    public bool isShowJobStatus = true;

    /// <summary>
    /// Set by RefreshState: true only while the status is active and some entry of cha.durgList has
    /// that status in its durg.actType.
    /// </summary>
    public bool isSickBlink = false;
    public bool isInjuryBlink = false;
    public bool isMoodBlink = false;

    public Animation scaleAnimation;

    public void SetData(Character cha, bool showJobStatus = true, bool enableName = false, bool enableShadow = true, bool isNotebookView = false)
    {
        if (enableName == true)
        {
            this.UIL_chaName.text = cha.chaData.fullName;
            this.UIL_chaName.alpha = 1;
            this.UIL_chaName.transform.localPosition = new Vector3(74f, 20f, 0f);
        }
        else
        {
            this.UIL_chaName.alpha = 0;
        }

        isShowJobStatus = showJobStatus;

        this.sick.stateType = StateWidgetStatusController.StateType.SICK;
        this.injury.stateType = StateWidgetStatusController.StateType.INJURY;
        this.hungry.stateType = StateWidgetStatusController.StateType.HUNGRY;
        this.mood.stateType = StateWidgetStatusController.StateType.MOOD;

        // Notebook layout places only the badges with a positive grade, left to right in the order
        // mood, sick, injury, hungry, from x=10 in steps of 60 at y=-80 and scale 1.2. With only
        // sick and hungry active, sick sits at x=10 and hungry at x=70. Inactive badges keep their
        // old position and are hidden later by RefreshColorByGrade.
        if (isNotebookView == true)
        {
            int index = 0;
            float offset = 60;
            if (cha.LiveParGrade(Fairy.LivePara.mood) > 0)
            {
                this.mood.gameObject.transform.localPosition = new Vector3(10 + offset * index, -80, 0);
                this.mood.gameObject.transform.localScale = Vector3.one * 1.2f;
                index += 1;
            }

            if (cha.sick > 0)
            {
                this.sick.gameObject.transform.localPosition = new Vector3(10 + offset * index, -80, 0);
                this.sick.gameObject.transform.localScale = Vector3.one * 1.2f;
                index += 1;
            }

            if (cha.injury > 0)
            {
                this.injury.gameObject.transform.localPosition = new Vector3(10 + offset * index, -80, 0);
                this.injury.gameObject.transform.localScale = Vector3.one * 1.2f;
                index += 1;
            }

            if (cha.LiveParGrade(Fairy.LivePara.hungry) > 0)
            {
                this.hungry.gameObject.transform.localPosition = new Vector3(10 + offset * index, -80, 0);
                this.hungry.gameObject.transform.localScale = Vector3.one * 1.2f;
                index += 1;
            }
        }
        else
        {
            this.mood.gameObject.transform.localPosition = new Vector3(-17.2f, 0, 0);
            this.mood.gameObject.transform.localScale = Vector3.one * 1f;

            this.sick.gameObject.transform.localPosition = new Vector3(0, -35f, 0);
            this.sick.gameObject.transform.localScale = Vector3.one * 1f;

            this.injury.gameObject.transform.localPosition = new Vector3(-4.7f, -70f, 0);
            this.injury.gameObject.transform.localScale = Vector3.one * 1f;

            this.hungry.gameObject.transform.localPosition = new Vector3(-24, -95f, 0);
            this.hungry.gameObject.transform.localScale = Vector3.one * 1f;
        }

        if (enableShadow == true)
        {
            this.UIS_shadow.gameObject.SetActive(true);
        }
        else
        {
            this.UIS_shadow.gameObject.SetActive(false);
        }

        // Init runs after the character is handed to the base class, because Init calls Refresh,
        // which reads cha.
        base.SetData(cha);
        this.Init();
    }

    /// <summary>
    /// OnEvent receives ClickSceneCha only after this registration.
    /// </summary>
    public void AddEvent()
    {
        EventManager.instance.AddEventListener(EventEnum.ClickSceneCha, this);
    }

    /// <summary>
    /// 设置飞星头像上方箭头
    /// </summary>
    public void SetArrowTopState(bool isShow = false)
    {
        arrowTop.gameObject.SetActive(isShow);
    }

    public void OnPress()
    {

    }

    /// <summary>
    /// The guards run in order: feed state or the global lock, then a pending long-press cancel
    /// (consumed here), then desk-creation mode, then the home-page lock.
    /// </summary>
    public void OnClickHead()
    {
        Debug.Log("OnClickHead");

        if (HomePageView.isFeedState == true || StateWidget.isLockStateWidget == true)
        {
            return;
        }

        if (isCancel)
        {
            isCancel = false;
            return;
        }
        if (DeskCreateView.isCreateDeskMode == true)
        {
            return;
        }
        if (GameManager.isLockHomePage == true)
        {
            return;
        }

        GameManager.instance.ChooseStageWidget(this);
    }

    public void OnClickSick()
    {
        Debug.Log("OnClickSick");
    }

    public void OnClickHungry()
    {
        Debug.Log("OnClickHungry");
    }

    public void OnClickInjury()
    {
        Debug.Log("OnClickInjury");
    }

    /// <summary>
    /// Despite its name, this is polled from Update every frame and does nothing unless the camera
    /// reports a long press.
    /// </summary>
    public void OnRelease()
    {
        if (CameraController.instance.isLongPress)
        {
            if (HomePageView.isFeedState == true)
            {
                return;
            }
            // isCancel is raised and a 0.1 s timer lowers it again, so a head click coming with
            // the long press is dropped.
            isCancel = true;
            base.gameObject.Stop();
            base.gameObject.RunTimer(() =>
            {
                isCancel = false;
            }, 0.1f);
            // Only while GameManager is waiting, and only for a character that is exploring or has
            // a desk that is not a semi desk, does the long press go on to cancel anything.
            if (!GameManager.instance.isWait)
            {
                return;
            }
            if (cha == null)
            {
                return;
            }
            if (cha.isExplore)
            {
            }
            else
            {
                if (cha.chooseDesk == null)
                {
                    return;
                }
                if (cha.chooseDesk.isSemiDesk == true)
                {
                    return;
                }
            }

            // The cancel applies only when the ray from the touch point through the UI camera
            // first hits this widget's own object.
            Ray ray = UICamera.mainCamera.ScreenPointToRay(GameInput.touchPosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                if (hit.transform.gameObject == this.gameObject)
                {
                    // An exploration that the explore controller is currently running for this
                    // same character is left alone.
                    if (GameManager.instance.exploreController.cha == cha && GameManager.instance.exploreController.isExploring())
                    {
                        return;
                    }
                    // An exploring character is recalled through the explore controller. Otherwise
                    // the desk choice is cleared on both the character and its action controller,
                    // and the character goes idle.
                    if (cha.isExplore)
                    {
                        GameManager.instance.exploreController.CancelExplore(cha);
                    }
                    else
                    {
                        cha.CancelChooseDesk();
                        cha.actionController.CancelChooseDesk();
                        cha.actionController.StartIdle();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reacts only to ClickSceneCha whose object is this character's action-controller object, and
    /// then behaves like a head click.
    /// </summary>
    public void OnEvent(EventEnum e, Character character = null, object obj = null)
    {
        if (cha == null)
        {
            return;
        }
        if (e == EventEnum.ClickSceneCha)
        {
            if (obj is GameObject && (GameObject)obj == cha.actionController.gameObject)
            {
                // Clicks on an in-room character are ignored while the camera is closer than 20.
                if (CameraController.instance.currentDistance < 20 && Common.isInRoom(cha))
                {
                    return;
                }

                OnClickHead();
            }
        }
    }

    #region Data

    public override void Init()
    {
        base.Init();
        this.Refresh();
    }

    /// <summary>
    /// A missing or dead character deactivates the widget and skips all updates.
    /// </summary>
    public override void Refresh()
    {
        if (this.cha == null || this.cha.isAlive == false)
        {
            base.gameObject.SetActive(false);
            return;
        }
        base.Refresh();
        base.gameObject.SetActive(true);
        // The id is zero-padded to three digits, e.g. id 7 gives "NO_007".
        this.head.spriteName = "NO_" + string.Format("{0:000}", this.cha.id);
        // The fill is the HP ratio less 0.05, so full HP shows 0.95.
        this.hp.fillAmount = this.cha.liveRatio(Fairy.LivePara.hp) - 0.05f;
        // The effect angle grows as HP falls: ratio 1 gives -161.6 degrees, ratio 0.5 gives -161.6
        // + 180 = 18.4.
        float hpZ = -161.6f + (1 - this.cha.liveRatio(Fairy.LivePara.hp)) * 360;
        hpEffect.transform.localRotation = Quaternion.Euler(0, 0, hpZ);
        RefreshHPColor(this.hp, this.cha.hp);
        this.sick.RefreshColorByGrade(this.cha.sick);
        this.injury.RefreshColorByGrade(this.cha.injury);
        this.hungry.RefreshColorByGrade(this.cha.LiveParGrade(Fairy.LivePara.hungry));
        this.mood.RefreshColorByGrade(this.cha.LiveParGrade(Fairy.LivePara.mood));
        RefreshState();
        RefreshJobState();
    }

    /// <summary>
    /// Sick, injury and mood are each handled alike. Active with a matching drug sets the blink
    /// flag; otherwise opacity returns to 1 and the flag clears. Mood counts as active for any
    /// nonzero grade, sick and injury only above 0.
    /// </summary>
    public void RefreshState()
    {
        if (this.cha.sick > 0)
        {
            if (cha.durgList.Where(dg => dg.durg.actType.Contains(Fairy.LivePara.sick)).Count() > 0)
            {
                isSickBlink = true;
            }
            else
            {
                sick.UIW_container.alpha = 1.0f;
                isSickBlink = false;
            }
        }
        else
        {
            sick.UIW_container.alpha = 1.0f;
            isSickBlink = false;
        }
        if (this.cha.injury > 0)
        {
            if (cha.durgList.Where(dg => dg.durg.actType.Contains(Fairy.LivePara.injury)).Count() > 0)
            {
                isInjuryBlink = true;
            }
            else
            {
                injury.UIW_container.alpha = 1.0f;
                isInjuryBlink = false;
            }
        }
        else
        {
            injury.UIW_container.alpha = 1.0f;
            isInjuryBlink = false;
        }
        if (this.cha.LiveParGrade(Fairy.LivePara.mood) != 0)
        {
            if (cha.durgList.Where(dg => dg.durg.actType.Contains(Fairy.LivePara.mood)).Count() > 0)
            {
                isMoodBlink = true;
            }
            else
            {
                mood.UIW_container.alpha = 1.0f;
                isMoodBlink = false;
            }
        }
        else
        {
            mood.UIW_container.alpha = 1.0f;
            isMoodBlink = false;
        }

        // The blink controller is told after all three flags are updated.
        BlinkStateWidgetController.instance.RefreshState();
    }

    /// <summary>
    /// 修改HP颜色
    /// </summary>
    void RefreshHPColor(UISprite sprite, int value)
    {
        int hpLevel = (100 - value) / 25;
        if (sprite == this.hp)
        {
            if (value <= 15)
            {
                sprite.color = colorRed;
                hpEffect.color = colorRed;
            }
            else
            {
                sprite.color = Color.white;
                hpEffect.color = Color.white;
            }
        }
        else if (hpLevel == 3)
        {
            sprite.color = colorRed;
        }
        else
        {
            sprite.color = Color.white;
        }
    }

    #endregion

    public bool isDragChoose(Vector3 v3)
    {
        return false;
    }

    /// <summary>
    /// Rebinds to the globally chosen character with default options: job status shown, no name,
    /// shadow on, standard layout.
    /// </summary>
    public void RefreshGameChoose()
    {
        this.SetData(GameManager.instance.chooseCha);
    }

    #region job state
    /// <summary>
    /// The head is dimmed to 0.45 while the character works at a desk or explores and job status is
    /// enabled.
    /// </summary>
    public void RefreshJobState()
    {
        if (cha == null)
        {
            return;
        }
        bool isShow = (cha.chooseDesk != null || cha.isExplore) && isShowJobStatus;
        head.alpha = isShow == true ? 0.45f : 1;
        // A desk in recess that is not resolving, creating or pending shows its own sprite, e.g.
        // deskId 3 gives "Desk_3". The marker is active only when isShow is true, so with job
        // status disabled it stays hidden.
        if (cha.chooseDesk != null && !cha.chooseDesk.isResolveState && !cha.chooseDesk.isCreateState && !cha.chooseDesk.isPending && cha.chooseDesk.isRecess)
        {
            explore.spriteName = "Desk_" + cha.chooseDesk.deskId;
        }
        else if (isShow == true)
        {
            explore.spriteName = cha.chooseDesk != null ? "UI_Go_Work2" : "UI_Go_Out";
        }
        else
        {
            explore.spriteName = string.Empty;
        }
        explore.gameObject.SetActive(isShow);
    }
    #endregion

    /// <summary>
    /// The recovery effect and sound always play. Each badge whose status appears in the item's
    /// actType also pulses once.
    /// </summary>
    public void PlayUseConsumeItemEffect(ConsumeItem item, bool hasSound = true)
    {
        recoverEffect.Play();
        AudioManager.PlaySFX(SoundID.Character_recover);

        if (item.actType.Contains(Fairy.LivePara.sick))
        {
            sick.AnimateScale();
        }

        if (item.actType.Contains(Fairy.LivePara.injury))
        {
            injury.AnimateScale();
        }

        if (item.actType.Contains(Fairy.LivePara.hungry))
        {
            hungry.AnimateScale();
        }

        if (item.actType.Contains(Fairy.LivePara.mood))
        {
            mood.AnimateScale();
        }
    }

    void Update()
    {
        this.OnRelease();
    }

    /// <summary>
    /// Lets the scale animation be triggered from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("Test Scale Animation")]
    public void ScaleWidget()
    {
        scaleAnimation.Play();
    }
}
