/*
 * Drives the home screen of the day loop: the day counter, clock, temperature gauge, start and
 * menu buttons, explore-hour label, the desk feeding panel and four character state widgets.
 * Button handlers check GameManager lock, guide and run flags before they open other views through
 * UIController. The state widgets come from a lazily built ItemContainer whose update callback
 * appends each widget to chaStageWidgets, so OnWillShow clears that list before it refreshes. Feed
 * mode is a static flag. Changing it flips the active state of the scene desks, and EndFeed both
 * clears it and hides the desk inventory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HomePageView : UIView, IDayActionStateInterface {

    [HideInInspector]
    public List<StateWidget> chaStageWidgets = new List<StateWidget>();

    /// <summary>
    /// Checked by EnterFeed; while it is true, desk clicks neither open nor close the desk
    /// inventory.
    /// </summary>
    public static bool isLockFeed = false;

    /// <summary>
    /// Set by SetStartBtnClickable and ResetHomePage. When it is false, OnClickStartGame shows
    /// disableButtonMessage instead of starting.
    /// </summary>
    [HideInInspector]
    public bool ableToStartGame = true;
    private static bool _isFeedState = false;
    public static bool isFeedState {
        get {
            return _isFeedState;
        }
        // Assigning the current value again does nothing, so the desk state only changes on a real
        // change. Entering feed mode deactivates the scene desks and leaving it reactivates them.
        set {
            if (_isFeedState == value) {
                return;
            }

            _isFeedState = value;

            CollisionModeManager.instance.ChangeSceneDeskActiveState (!_isFeedState);

        }
    }


    public DeskInventoryWidget deskInventoryWidget;

    public GameObject stageContainer;
    ItemContainer _itemContainer;
    /// <summary>
    /// Built on first access with four slots and reused afterwards. InitWidget is hooked as OnInit
    /// and OnCharacterStateUpdate fills each slot.
    /// </summary>
    ItemContainer itemContainer {
        get {
            if (_itemContainer == null) {
                _itemContainer = new ItemContainer(stageContainer, "Prefab/UI/Widget/StateWidget", 4, OnCharacterStateUpdate, -1);
                _itemContainer.SetSize (180, 125);
                _itemContainer.OnInit = InitWidget;
                _itemContainer.ExcuteContainer ();
            }
            return _itemContainer;
        }
    }
    public static bool isShowConsumeGroup = false;

    public UISprite TimerBar;
    public GameObject TimerBarGameObject;
    public UISprite temperatureSprite;
    public float startFillAmount;

    public GameObject startBtn;
    public Transform DownPoint;
    public GameObject windowContainer;
    public ExploreBloodWidget enemyHPWdiget;
    public float minTem
    {
        get
        {
            return TemperatureManager.minTem;
        }
    }
    public float maxTem
    {
        get
        {
            return TemperatureManager.maxTem;
        }
    }

    private ClockWidget _clockWidget;
    public NewClockWidget newClockWidget;
    public Transform T_clockWidgetContainer;
    /// <summary>
    /// Loaded into T_clockWidgetContainer on first read and moved 95 units to the right; later
    /// reads return the same instance.
    /// </summary>
    public ClockWidget clockWidget
    {
        get
        {
            if (_clockWidget == null) {
                _clockWidget = ResourcesManager.LoadGameWidget<ClockWidget>(T_clockWidgetContainer.transform);
                _clockWidget.gameObject.transform.localPosition = new Vector3(95, 0, 0);
            }
            return _clockWidget;
        }
    }

    public NumberGroupWidget temperatureLabel;
    public NumberGroupWidget dayCountLabel;
    /// <summary>
    /// Current hour padded to two digits, so hour 7 gives "07".
    /// </summary>
    private string dateString {
        get {
            return string.Format("{0:00}", GameManager.instance.currentHour);
        }
    }
    public UILabel exploreHourLabel;
    public TweenRotation exploreClockTween;

    private int lastSecond = 0;

    void RefreshDateLabel()
    {
    }

    public override void OnShowSetup(params object[] obj)
    {
        // The day counter and clock are reset each time the view is set up.
        dayCountLabel.SetNumber(GameManager.instance.currentDay, 2);
        dayCountLabel.Snap(0);
        ResetTimer();

    }

    protected override void OnWillShow()
    {
        base.OnWillShow();
        // Clearing first matters. OnCharacterStateUpdate appends, so without this the list would
        // keep widgets from earlier shows and GetStateWidgetByIndex would return old entries.
        chaStageWidgets.Clear();
        InitCharacterStateWidgets();

        tempIcon.gameObject.transform.localScale = Vector3.one;

    }

    protected override void OnShowDone()
    {
        base.OnShowDone();
        SetTemperature(GameManager.instance.temperature.degree);

    }

    protected override void OnWillHide()
    {
        base.OnWillHide();
        // Leaving the view exits feed mode and closes the desk panel.
        EndFeed();
    }

    public override void OnBackPressed()
    {
        // The back button acts like the settings button, with the same guards and the same quit
        // dialog.
        OnClickSet();
    }

    public void OnClickInventor()
    {
        // The inventory stays closed while the home page is locked, after hasDid is set, or during
        // an experience battle event.
        if(GameManager.isLockHomePage || GameManager.instance.hasDid)
        {
			return;
        }
		if(GameManager.instance.isExperienceBattleEvent){
			return;
		}
        UIController.instance.Show<InventoryView>();
        
		
    }
    public void OnClickStartGame()
    {
        if(GameManager.isLockHomePage)
        {
            return;
        }

        if(GameManager.instance.hasDid)
        {
            return;
        }
        // isPass is set before ableToStartGame is checked, so it is set even when the start is
        // refused.
        CameraController.instance.isPass = true;

        if (ableToStartGame) {
            AudioManager.PlaySFX (SoundID.UI_play, 0);
            clockScale.Play("HomePageView_ClockScale");
            GameManager.instance.StartGame ();

            AudioManager.PlaySFX ("UI_clock", false, false);
        } else {
            HintWidget.ShowHintWidget(disableButtonMessage, 2.0f);
        }
        
        // The guide moves on whether or not the game actually started.
        if(GameManager.isGuideState)
        {
            MainUI.instance.guide.PreNextGuide();
        }

    }

    public void OnClickSet()
    {
        if (GameManager.isLockHomePage || GameManager.isGuideState)
        {
            return;
        }
		// While a run is in progress, only a hint is shown.
		if (GameManager.instance.isRun)
        {
            HintWidget.instance.Show(Common.L("HomePageView_1"), 3);
            return;
        }
        // The camera stays locked while the dialog is open; both the confirm path and the cancel
        // path unlock it.
        CameraController.isLock = true;
        Dictionary<string, object> dictionary = new Dictionary<string,object>();
        dictionary.Add("message", Common.L("HomePageView_2"));
        dictionary.Add("onConfirmLabel", Common.L("HomePageView_3"));
        // Confirm first plays the start mask. Only in the mask's callback does it clear
        // GameManager and return to MainMenuView.
        dictionary.Add("onConfirm", new System.Action(delegate()
        {
            MainUI.instance.ShowStartMask(1,
            new System.Action(delegate()
            {
                CameraController.isLock = false;
                GameManager.instance.Clear();
                AudioManager.PlaySFX (SoundID.UI_close, 0);
                UIController.instance.Show<MainMenuView>();
            }));
        }));
        dictionary.Add("onCancelLabel", Common.L("UI_Cancel"));
        dictionary.Add("onCancel", new System.Action(delegate()
        {
            AudioManager.PlaySFX (SoundID.UI_close, 0);
            CameraController.isLock = false;
        }));
        dictionary.Add("shouldShowMask", true);
        UIController.instance.Show<PublicDialogView>(new object[]
        {
            dictionary
        });
    }

	public void OnClick_Btn_GoOut()
	{
        if (GameManager.instance.isRun || GameManager.isLockHomePage)
        {
            return;
        }
        
		// Waiting with no chosen character and nothing exploring shows hint 7017 instead of the
		// map.
		if(GameManager.instance.isWait && GameManager.instance.chooseCha==null && GameManager.instance.exploreController.isNone)
		{
			HintWidget.ShowHintWidget (7017, 3);
			return;
		}
		if(GameManager.isLockHomePage || GameManager.isGuideState)
		{
			return;
		}
		
		// A chosen character that fails CheckMood blocks going out.
		if(GameManager.instance.chooseCha != null && !GameManager.instance.chooseCha.CheckMood(0,true,true))
		{
			return;
		}
		// The map opens when no exploration exists, or when one is ready and the chosen character
		// is flagged as exploring. Any other state does nothing.
		if(GameManager.instance.exploreController.isNone || (GameManager.instance.exploreController.isReady && GameManager.instance.chooseCha != null &&GameManager.instance.chooseCha.isExplore))
		{
			UIController.instance.Show<MapView>();
		}
	}
    public void OnClick_NotebookButton()
    {
        if (GameManager.isLockHomePage || GameManager.isGuideState)
        {
            return;
        }
        UIController.instance.Show<NoteView>();
    }

    public void RefreshTimerAndTimerBar()
    {
        
    }

    public void RefreshDay()
    {
        dayCountLabel.SetNumber(GameManager.instance.currentDay, 2);
    }
    public void RefreshTime()
    {
        
        newClockWidget.SetClockLabel(GameManager.instance.currentHour, GameManager.instance.currentSecond);
    }
    public void SetTimer(int s, bool needChnageColor)
    {
        newClockWidget.SetClockLabel(GameManager.instance.currentHour, GameManager.instance.currentSecond);
    }
    private bool IsSetBar = false;
    private void SetTimerBar(int s, bool needChangeColor)
    {
        if (s - lastSecond > 1)
        {
            IsSetBar = true;
        }
        lastSecond = s;

        StartCoroutine(StartTimerBar());

        if (needChangeColor && s % 2 == 1)
        {
            TimerBar.color = new Color(1, 0, 0, 1);
        }
        else 
        {
            TimerBar.color = new Color(1, 1, 1, 1);
        }
    }

    IEnumerator StartTimerBar()
    {
        if(IsSetBar)
        {
            TimerBar.fillAmount = 1 - 0.016666668f*lastSecond;
            IsSetBar = false;
        }
        for (int i = 0; i < 60; i++)
        {
            TimerBar.fillAmount -= 0.000285f;
            yield return new WaitForSeconds(0.016666668f);
        }
    }

    public void ResetTimer()
    {
        
        newClockWidget.ResetWidget();
    }

    [ContextMenu("SetTimerAnimation")]
    public void SetTimerAnimation()
    {
    }

    public void SetTemperature(float temperature)
    {
        Color coldColor = new Color(0.4f, 0.65098039215686274509803921568627f, 0.70588235294117647058823529411765f, 1);
        Color normalColor = new Color(0.49f, 0.49f, 0.49f, 1);
        // Readings outside TemperatureManager's range are ignored, and the gauge keeps its
        // previous look.
        if (temperature < minTem || temperature > maxTem)
        {
            return;
        }

        // At 15 degrees and below the gauge uses the cold tint. OnEndDayAction uses the same
        // threshold to shake the icon.
        if (temperature <= 15f)
        {
            temperatureSprite.color = coldColor;
            temperatureLabel.SetColor(coldColor);
        }
        else
        {
            temperatureSprite.color = normalColor;
            temperatureLabel.SetColor(normalColor);
        }
        // Fill maps the range onto startFillAmount..1. For example, a start of 0.2, a range of
        // -10..40 and a reading of 15 degrees give 0.2 + 0.8 * 25 / 50 = 0.6.
        temperatureSprite.fillAmount = startFillAmount + (1 - startFillAmount) * (temperature - minTem) / (maxTem - minTem);

        // Single-character readings are left-padded, so 5 becomes "05C"; longer strings stay
        // unchanged.
        temperatureLabel.SetNumber(temperature.ToString().PadLeft(2, '0') + "C");
        temperatureLabel.Snap(0);
    }

    #region Make Button Clickable soon after charaterDone
    public void SetStartBtnClickable(bool isClickable)
    {
        // The start button's widget is looked up once and cached.
        if (UIW_startButton == null)
        {
            UIW_startButton = startBtn.GetComponent<UIWidget>();
        }

        // Any character still doing moving work overrides the request and makes the button
        // unclickable.
        foreach (var c in GameManager.instance.playChaList)
        {
            if (c.isMovingWork)
            {
                isClickable = false;
                break;
            }
        }


        float alpha = 0;

        if (isClickable)
        {
            ableToStartGame = true;
            alpha = 1f;
        }
        else
        {
            ableToStartGame = false;
            alpha = 0.5f;
        }

        // While the desk inventory is open the button is hidden, but ableToStartGame keeps the
        // value set above.
        if (deskInventoryWidget.IsShowing)
        {
            alpha = 0;
        }


        UIW_startButton.alpha = alpha;
    }

    UIWidget UIW_startButton;

    string disableButtonMessage;
    public void SetDisableButtonMessage(string msg)
    {
        disableButtonMessage = msg;
    }
    #endregion

    public void SetStartBtn(bool enable)
    {
        
        // In feed mode the button object stays active but is invisible, and the explore clock
        // stops.
        if (deskInventoryWidget.IsShowing && enable)
        {// to enter feed mode, disable start btn; no explore clock
            startBtn.SetActive(enable);
            startBtn.transform.GetComponent<UIWidget>().alpha = 0;
            exploreClockTween.enabled = false;
        } else {
            startBtn.SetActive(enable);
            // Enabling stops the explore clock tween. Disabling starts it only during an
            // exploration and otherwise leaves it as it was.
            if ( enable) {
                exploreClockTween.enabled = false;
            } else if (GameManager.instance.exploreController.isExploring()) {
                exploreClockTween.enabled = true;
            }
        }
        Debug.LogWarning(enable + "\t" + deskInventoryWidget.IsShowing);
    }
    public void ResetHomePage()
    {
        SetStartBtn(true);
        TimerBarGameObject.gameObject.SetActive(false);
        ableToStartGame = true;
    }

    public void EnterFeed(Desk desk)
    {
        if (isLockFeed)
        {
            return;
        }
        // Clicking the desk already shown closes it; any other desk replaces the panel contents.
        if (desk == deskInventoryWidget.currentDesk)
        {
            EndFeed();
            // The close sound is skipped for one specific desk id.
            if (desk.deskId != 508)
            {
                AudioManager.PlaySFX(SoundID.UI_slip_close, 0);
            }
        } else
        {
            deskInventoryWidget.ShowDeskInventory(desk);
        }
    }

    public void EndFeed()
    {
        // Setting the static flag reactivates the scene desks if feed mode was on.
        isFeedState = false;
        deskInventoryWidget.HideDeskInventory();
    }

    void InitCharacterStateWidgets()
    {
        RefreshStateWidget();
    }

    public void RefreshStateWidget()
    {
        itemContainer.Refresh ();
    }

    public void InitHourLbl()
    {
        exploreHourLabel.alpha = 0;
        exploreHourLabel.gameObject.SetActive(true);
    }
    public void RefreshExploreHourLbl()
    {
        int h = GameManager.instance.exploreController.remainingTime;
        // The label shows only while hours remain; 3 gives "3" followed by the localized hour
        // word. At zero the label is hidden and its old text is kept.
        if(h > 0)
        {
            exploreHourLabel.text = h + Common.L("Public_Hour") +"   ";
        }
        exploreHourLabel.gameObject.SetActive(h>0? true:false);
    }

    public void HideExploreHourLbl()
    {
        exploreHourLabel.gameObject.SetActive(false);
    }

    public StateWidget GetStateWidgetByIndex(int index)
    {
        // The index is the order in which OnCharacterStateUpdate appended widgets, not a character
        // index.
        return chaStageWidgets[index];
    }

    void InitWidget(GameObject obj) {
        StateWidget widget = obj.GetComponent<StateWidget> ();
        widget.AddEvent ();
    }

    void OnCharacterStateUpdate(int index,GameObject obj) {

        StateWidget widget = obj.GetComponent<StateWidget>();

        Character cha = null;

        widget.isLeadEffect = true;

        // Slots are filled in reverse: slot index maps to playChaList[3 - index] when that entry
        // exists. With two characters, slot 3 gets character 0, slot 2 gets character 1, and slots
        // 0 and 1 get null.
        for (int i = 0; i < GameManager.instance.playChaList.Count; i++)
        {
            if (index == 3 - i)
            {
                cha = GameManager.instance.playChaList[3 - index];
                break;
            }
        }
        if (cha != null)
        {
            cha.initStateWidget(widget);
        }

        // SetData runs even with a null character, so empty slots are still set up.
        widget.SetData(cha, true, false, true, false);

        // Appended on every update, which is why OnWillShow clears the list first.
        chaStageWidgets.Add(widget);
    }

    public void OnStartDayAction()
    {
        // Each state widget reads its job state again at the start and at the end of a day action.
        foreach(StateWidget w in chaStageWidgets)
        {
            w.RefreshJobState();
        }
    }

    public void OnEndDayAction()
    {
        foreach(StateWidget w in chaStageWidgets)
        {
            w.RefreshJobState();
        }

        // Same 15-degree cold threshold as the temperature gauge tint.
        if (GameManager.instance.temperature.degree <= 15)
        {
            tempIconShake.Play();
        }

    }

    public Animation tempIconShake;
    public GameObject tempIcon;
    public Animator clockScale;
    public GameObject guidePos;
}
