/*
 * Runs the notebook screen in one of three modes, chosen in OnShowSetup. A Character as the first
 * argument gives the death page, any other argument gives a view-only page of the current day, and
 * no argument gives the default notebook. OnWillShow fills the note text, switches between the
 * death widget and the notebook widget, and builds the page through InitDieMode or InitData and
 * InitNoteBookMode. It then calls RefreshPanel and RefreshBtn. Turning a page swaps currentDayData
 * for the neighbouring saved day, redraws both panels at once and hands both days to turnWidget.
 * Leaving stores the note in the user's nightNote, then either saves it under "TempNote" or
 * removes that key while a new day starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoteBookView : UIView {
    public GameObject container;
    public UILabel Btn_ContinueOrgameOver;
    public UILabel TipLabel;
    public UILabel Contextlabel;
    public UIInput noteInput;
    public GameObject noteBookItem;
    public UILabel noteLabel;

    public UILabel MaskLabel;
    public TweenAlpha maskAlpha;

    public UIWidget maskWidget;
    public UIPanel viewPanel;

    public NoteBookDieWidget dieWidget;
    public GameObject noteBookWidget;

    private ItemContainer itemContainer;
    private ItemContainer itemTurnContainer;
    /// <summary>
    /// The day on the page. It is null after OnShowSetup in the default mode until OnWillShow calls
    /// InitData, so buttons and panels check it before reading day.
    /// </summary>
    private NoteBookData currentDayData;
    private NoteBookData turnDayData; //要翻页的那一天的数据，翻页结束后刷新界面的赋值
    
    public NoteBookTurnPageWiget turnWidget;
    public GameObject btnLeft;
    public GameObject btnRight;
    
    public enum NoteBookMode
    {
        LeadingDeath,
        NootBook,
        ViewOnly
    }

    public NoteBookMode mode = NoteBookMode.NootBook;

    private Character dieCha;

    public GameObject btnContinue;
    public GameObject btnTimeShuttle;
    public GameObject btnBackToDie;
    public GameObject btnBack;

    /// <summary>
    /// The data last passed to RefreshRightPanel, which the RefreshNoteBookItem callback reads when
    /// the container fills each character cell.
    /// </summary>
    private NoteBookData itemContainerData;

    public UISprite[] pointSprite;

    public UISprite writingIcon;

    /// <summary>
    /// Reads currentDayData directly, so it may only be used once a day is loaded; with
    /// currentDayData null the getter throws.
    /// </summary>
    public int currentDay
    {
        get
        {
            return currentDayData.day;
        }
    }

    [HideInInspector]
    public int chooseDay
    {
        get
        {
            return currentDayData.day;
        }
    }


    private bool isNoteBookMode
    {
        get
        {
            return mode == NoteBookMode.NootBook;
        }
    }

	// Use this for initialization
	void Start () {
        // Gives the page-turn widget a back reference to this view.
        turnWidget.view = this;
	}


    public override void OnShowSetup(params object[] obj)
    {

        // Cleared on every opening so the view-only branch below always loads fresh data, and the
        // default mode is left for InitData to fill.
        currentDayData = null;

        if (obj != null && obj.Length > 0)
        {
            if (obj[0] is Character)
            {
                mode = NoteBookMode.LeadingDeath;
                dieCha = ParseParams<Character>(obj, 0);
                GameDataManager.instance.LoadChaNameData(dieCha.id);

                // During winter the death page opens on the day before the character's
                // winterStart, for example winterStart 12 gives day 11. Otherwise it opens on the
                // day passed as the second argument.
                if (GameManager.instance.user.isWintering)
                {
                    currentDayData   = SerializeData.instance.GetNoteBookDataByDay(dieCha.chaData.winterStart  -1);
                }
                else
                {
                    currentDayData = SerializeData.instance.GetNoteBookDataByDay(ParseParams<int>(obj, 1));
                }
            }
            else
            {
                mode = NoteBookMode.ViewOnly;

                // Always true here because currentDayData was just cleared. The current day is
                // loaded, but its desc is replaced by the unsaved text kept under "TempNote".
                if (currentDayData == null)
                {
                    currentDayData = SerializeData.instance.GetNoteBookDataByDay(GameManager.instance.currentDay);
                    currentDayData.desc = SerializeData.instance.GetValue("TempNote");

                }

                // Cleared before adding so that repeated openings do not stack several
                // OnClick_Back handlers on the same trigger.
                btnBack.GetComponent<UIEventTrigger>().onClick.Clear();
                btnBack.GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(OnClick_Back));
            }

        }
        else
        {
            //笔记本
            mode = NoteBookMode.NootBook;
        }

        // Hidden on every opening so that a page turn left over from an earlier opening does not
        // show.
        turnWidget.Hide();
    }

    protected override void OnHideDone() {
        // Releases the camera lock taken in OnWillShow. A view-only opening also removes the
        // current day's "Day_N" entry when the view hides.
        CameraController.isLock = false;
        CameraController.instance.isPass = false;

        if (this.mode == NoteBookMode.ViewOnly)
        {
            SerializeData.instance.ClearKey(string.Format("Day_{0}", GameManager.instance.currentDay));
        }
    }

    public override void OnBackPressed() {
        OnClick_Back();
    }

    public void OnClick_Back() {
        if (!this.CanClick) return;

        CameraController.instance.isPass = true;
        UIController.instance.Show<HomePageView>();
        // A page turned to another day shows that day's note; today's text stays in the input.
        string note = currentDayData != null && currentDayData.day != GameManager.instance.currentDay ? noteInput.value : noteLabel.text;
        GameManager.instance.user.nightNote = note.Trim('\u3000');
        AudioManager.PlaySFX(SoundID.UI_close);
        SerializeData.instance.SaveReach("TempNote", note);
    }



    protected override void OnWillShow()
    {
        base.OnWillShow();
        CameraController.isLock = true;

        // The label and the input get the same text. InitData below then replaces currentDayData,
        // but RefreshLeftPanel copies the input back into the label on today's page, so the text
        // loaded here survives.
        if (this.currentDayData != null) {
            this.noteLabel.text = this.currentDayData.desc;
            this.noteInput.value = this.currentDayData.desc;
        }
        else {
            this.noteLabel.text = string.Empty;
            this.noteInput.value = string.Empty;
        }

        if (this.mode == NoteBookMode.LeadingDeath) {


            this.noteBookWidget.gameObject.SetActive(false);
            this.dieWidget.gameObject.SetActive(true);
            CameraController.isLock = true;

            InitDieMode();
            RefreshPanel();
            RefreshBtn();
        }
        else if (this.mode == NoteBookMode.ViewOnly) {
            this.noteBookWidget.gameObject.SetActive(true);
            this.dieWidget.gameObject.SetActive(false);

            InitData();
            InitNoteBookMode();

            this.viewPanel.alpha = 1f;
            this.MaskLabel.gameObject.SetActive(false);
            AudioManager.PlaySFX(SoundID.UI_open);
        }
        else {
            this.noteBookWidget.gameObject.SetActive(true);
            this.dieWidget.gameObject.SetActive(false);


            InitData();                 
            InitNoteBookMode();
            // The default mode fades the mask in over one second, then continues in
            // ShowMaskComplete.
            AlphaTween(0f, 1f, new EventDelegate(this, "ShowMaskComplete"), 1f);
        }
    }

    #region 初始化数据

    public void InitData() {
        // Builds the page from the user's live state (day, history, nightNote and characters)
        // rather than from saved data.
        currentDayData = new NoteBookData(GameManager.instance.user);
        RefreshBtn();

    }
    
    public void RefreshBtn() {
        // Each arrow shows only when a saved day exists on that side. For example, on day 5 with
        // days 4 and 6 saved, both arrows show. Time shuttle shows only while a day other than
        // today is open. Death mode leaves btnBackToDie as it is.
        bool isExist = currentDayData != null && SerializeData.instance.hasDayData(currentDayData.day + 1);
        this.btnRight.gameObject.SetActive(isExist);


        bool hasPreviousDay = this.currentDayData != null && SerializeData.instance.hasDayData(this.currentDayData.day - 1);
        this.btnLeft.gameObject.SetActive(hasPreviousDay);

        if (this.mode == NoteBookMode.NootBook) {
            this.btnTimeShuttle.gameObject.SetActive(this.currentDayData != null && !(this.currentDayData.day == GameManager.instance.currentDay));
         
            this.btnContinue.gameObject.SetActive(this.currentDayData != null && this.currentDayData.day == GameManager.instance.currentDay);
            this.btnBackToDie.gameObject.SetActive(false);
            this.btnBack.gameObject.SetActive(false);
        }
        else if (this.mode == NoteBookMode.ViewOnly) {
            this.btnTimeShuttle.gameObject.SetActive(this.currentDayData != null && !(this.currentDayData.day == GameManager.instance.currentDay));
            this.btnContinue.gameObject.SetActive(false);
            this.btnBackToDie.gameObject.SetActive(false);
            this.btnBack.gameObject.SetActive(true);
        }
        else {
            this.btnTimeShuttle.gameObject.SetActive(this.currentDayData != null && !(this.currentDayData.day == GameManager.instance.currentDay));
            this.btnContinue.gameObject.SetActive(false);

            this.btnBack.gameObject.SetActive(false);
        }
    }

    #endregion

    #region 开启关闭动画/工具函数

    private void AlphaTween(float from, float to, EventDelegate finished, float duration = 3f) {
        // Callbacks are cleared and the tween is rewound before it is set up again, so a finished
        // handler from an earlier fade cannot fire a second time.
        maskAlpha.onFinished.Clear();
        maskAlpha.ResetToBeginning();
        maskAlpha.from = from;
        maskAlpha.to = to;
        maskAlpha.duration = duration;
        maskAlpha.style = UITweener.Style.Once;
        if (finished != null) {
            maskAlpha.AddOnFinished(finished);
        }
        maskAlpha.PlayForward();

    }

    private void ShowMaskLabel() {
        MaskLabel.gameObject.SetActive(true);
        CameraController.isLock = false;
    }

    private void HideViewPanel(System.Action complete) {
        viewPanel.alpha = 1;
        if (complete != null) {
            complete();
        }
    }

    private void ShowMask()
    {
        
    }



    /// <summary>
    /// Reached by name through EventDelegate from OnWillShow, so renaming it breaks the fade-in.
    /// Afterwards the panel alpha goes from 0 to 1 over 0.5 seconds, and the camera resets when
    /// that ends.
    /// </summary>
    private void ShowMaskComplete() {
        MaskLabel.gameObject.SetActive(false);
        AudioManager.PlaySFX(SoundID.UI_open);
        if (mode != NoteBookMode.ViewOnly)
        {
            TweenCenter.ValueTo(viewPanel.gameObject, 0, 1, 0.5f, 0, delegate (System.Object obj)
            {
                viewPanel.alpha = (float)obj;
            }, delegate (System.Object obj)
            {
                if (mode != NoteBookMode.ViewOnly)
                {
                    CameraController.instance.ResetCameraToZero();
                }
            });
        }
    }


    #endregion


    #region 不同模式事件回调函数


    /////////////////////////////死亡界面
    public void InitDieMode() {

        // The death page appears at full alpha at once. Disabling maskAlpha stops any running fade
        // from changing the mask.
        viewPanel.alpha = 1;
        maskWidget.alpha = 1;
        maskAlpha.enabled = false;

        dieWidget.SetData(dieCha);
        dieWidget.SetView(this);
    }

    public void RefreshPanel() {
        RefreshLeftPanel(currentDayData);
        RefreshRightPanel(currentDayData);
    }

    /////////////////////////////笔记本页面
    public void InitNoteBookMode() {

        viewPanel.alpha = 1;
        if (mode == NoteBookMode.ViewOnly)
        {
            viewPanel.alpha       = 1;
            maskWidget.alpha      = 1;
            maskAlpha.enabled     = false;
        }
        else
        {
            // The default mode starts fully transparent, and ShowMaskComplete fades the panel in
            // later.
            viewPanel.alpha       = 0;
            maskWidget.alpha      = 0;
        }
        MaskLabel.gameObject.SetActive(false);
        RefreshPanel();

    }


    #endregion


    #region 更新界面显示


    private void SetPointSpriteNumber(NoteBookData data)
    {
        // Lights one bullet per non-empty tab-separated history entry, lined up with
        // Contextlabel's lines. An entry that contains a newline uses two lines, so later bullets
        // move down one slot. Example: "A\tB\nC\tD" lights sprites 0, 1 and 3. Empty entries still
        // use up an index, so "A\t\tB" lights 0 and 2. Bullets past the array's end are skipped.
        string[] historyEntries = data.history.Split('\t');

        for (int i =0;i < pointSprite.Length;i ++)
        {
            pointSprite[i].gameObject.SetActive(false);
        }

        // The current day in view-only mode shows no history, which matches the empty Contextlabel
        // in RefreshLeftPanel.
        if (mode == NoteBookMode.ViewOnly && data.day == GameManager.instance.currentDay )
        {
            return;
        }
        int lineShift = 0;

        for (int i = 0;i < historyEntries.Length;i ++)
        {
            if (historyEntries[i] == null || historyEntries[i] == string.Empty)
            {
                continue;
            }


            if (i + lineShift < pointSprite.Length)
            {
                pointSprite[i + lineShift].gameObject.SetActive(true);
            }
            if (historyEntries[i].Contains("\n"))
            {
                lineShift += 1;
            }
        }
    }



    public void RefreshLeftPanel(NoteBookData data)
    {
        if (data == null)
        {
            return;
        }

        TipLabel.text = Common.GetDayStr("NoteBookDieWidget_1", data.day);
        SetPointSpriteNumber(data);

        if (mode == NoteBookMode.ViewOnly && data.day == GameManager.instance.currentDay)
        {
            Contextlabel.text = string.Empty;
        }
        else
        {
            // Tabs separate the stored history entries, which are shown here one per line.
            Contextlabel.text = data.history.Replace("\t", "\n");
        }

        noteLabel.text = data.desc;

        if (mode == NoteBookMode.NootBook || mode == NoteBookMode.ViewOnly)
        {

            // Only today's page can be edited. The input's collider is on and the label mirrors
            // the input, and that label text is what OnClick_ContinueOrGameOver later stores.
            if (currentDayData.day == GameManager.instance.user.currentDay)
            {
                noteInput.GetComponent<BoxCollider>().enabled = true;
                if (noteInput.value != null)
                {
                    noteLabel.text = noteInput.value;
                }

                writingIcon.gameObject.SetActive(true);

                writingIcon.GetComponent<Animator>().Play("NoteBookView_WriteIcon");
            }
            else
            {
                noteInput.GetComponent<BoxCollider>().enabled = false;
                writingIcon.gameObject.SetActive(false);
            }

        }
        else
        {
            noteInput.GetComponent<BoxCollider>().enabled = false;
            writingIcon.gameObject.SetActive(false);
        }

    }

    public void RefreshRightPanel(NoteBookData data)
    {
        if (data == null)
        {
            return;
        }
        itemContainerData = data;
        // Created once, sized by the first day's character count. Later calls only update count
        // and rebuild. OnInit turns off each cell's collider so the cells cannot be clicked.
        if (itemContainer == null)
        {
            itemContainer = new ItemContainer(container, "Prefab/UI/Widget/StateWidget", data.allCha.Count,RefreshNoteBookItem);            
            itemContainer.SetSize(135,105);
            itemContainer.lineCount = 1;

            itemContainer.OnInit = disableCollider;
        }

        itemContainer.count = data.allCha.Count;
        itemContainer.ExcuteContainer();

    }


    private void disableCollider(GameObject obj)
    {
        obj.GetComponent<BoxCollider>().enabled = false;
    }

    private void RefreshNoteBookItem(int index, GameObject obj)
    {

        StateWidget widget = obj.GetComponent<StateWidget>();
        widget.transform.localScale = Vector3.one * 0.7f;
        widget.SetData(itemContainerData.allCha[index],false,true, false, true);
    }


    #endregion

    #region 外部事件

    public void OnClick_ContinueOrGameOver() {

        // isTweening stops a second click while the view closes. The note goes into nightNote, the
        // panel fades out over 3 seconds, a new day starts, and "TempNote" is removed.
        if (isTweening) return;
        isTweening = true;
        GameManager.instance.user.nightNote = noteLabel.text.Trim('\u3000');
        AudioManager.PlaySFX(SoundID.UI_close);
        EndNoteBookShowHomePage();
        SerializeData.instance.ClearKey("TempNote");
    }

    private void EndNoteBookShowHomePage() {
        HideViewPanel(null);
        AlphaTween(1, 0, null, 3);
        GameManager.instance.StartNewDay();
    }



    public void OnClick_TimeShuttle() {
        if (isTweening) return;

        // With a ticket, a dialog offers a shuttle to the day after the open page. Without one,
        // ShuttleView opens with dieCha, which is set only by a death-mode opening.
        if (GameReach.instance.GetShuttleCount() > 0)
        {
            UIController.instance.Show<PublicDialogView>(
                new object[] {
                    new Dictionary<string,object>(){
                    {"onConfirmLabel",Common.L("ExploreBagWidget_Use")},
                    {"onConfirm",new System.Action(()=>{
                        NoteView.ShuttleTo(currentDayData.day+1);
                    })},
                    {"onCancelLabel",Common.L("UI_Back")},
                    {"onCancel",new System.Action(()=>{
                                    
                    })},
                    {"shouldShowMask",true},
                    {"dialogType",PublicDialogView.DialogType.UseTimeTicket},
                    {"message",string.Empty},
                    {"shuttleToDay",currentDayData.day+1}
                }});
     
        }
        else
        {
            UIController.instance.Show<ShuttleView>(new object[] { dieCha });
        }

    }




    #endregion


    /// <summary>
    /// Replaces the container RefreshRightPanel keeps with one of a fixed four cells, each 110
    /// high. Its cell callback still reads itemContainerData.
    /// </summary>
    public void RefreshNoteBookItem() {
        itemContainer = new ItemContainer(container, "Prefab/UI/Widget/StateWidget", 4, RefreshNoteBookItem);
        itemContainer.SetSize(135,110);
        
        itemContainer.lineCount = 1;
        itemContainer.ExcuteContainer();
    }

    #region 左右翻页

    /// <summary>
    /// The day being left goes into turnDayData, the panels are redrawn for the new day at once,
    /// and turnWidget gets the earlier day first. Going right from day 3 gives SetData(day 3, day
    /// 4), and LeftClickStart from day 3 gives SetData(day 2, day 3).
    /// </summary>
    public void RightClickStart() {
        if (SerializeData.instance.hasDayData(currentDayData.day + 1))
        {
            AudioManager.PlaySFX(SoundID.UI_select_c);
            turnDayData = currentDayData;

            currentDayData = SerializeData.instance.GetNoteBookDataByDay(currentDayData.day + 1);
            RefreshPanel();
            turnWidget.SetData(turnDayData, currentDayData);
            RefreshBtn();   

        }
    }

    public void LeftClickStart() {
        if (SerializeData.instance.hasDayData(currentDayData.day - 1))
        {
            AudioManager.PlaySFX(SoundID.UI_select_c);
            turnDayData = currentDayData;
            currentDayData = SerializeData.instance.GetNoteBookDataByDay(currentDayData.day - 1);

            RefreshPanel();

            turnWidget.SetData(currentDayData, turnDayData);
            RefreshBtn();

        }
    }

    /// <summary>
    /// Redraws both panels from currentDayData, right panel first.
    /// </summary>
    public void ClickComplete() {
        RefreshRightPanel(currentDayData);

        RefreshLeftPanel(currentDayData);
    }

    #endregion


    #region 回到死亡界面事件

    public void OnClickBackToDiePage() {
        Debug.Log("OnClickBackToDiePage");
        AudioManager.PlaySFX(SoundID.UI_close);
        ChangeDieWidgetState(true);
    }


    /// <summary>
    /// The two widgets show one at a time: true shows the death page and false shows the notebook.
    /// </summary>
    public void ChangeDieWidgetState(bool b) {
        this.dieWidget.gameObject.SetActive(b);
        this.noteBookWidget.gameObject.SetActive(!b);
    }
    #endregion


}
