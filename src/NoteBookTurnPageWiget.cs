using UnityEngine;
using System;

public class NoteBookTurnPageWiget : MonoBehaviour
{
    public UILabel lblDay;
    public UILabel lblEvent;
    public UILabel lblDesc;

    public GameObject parent;

    /// <summary>
    /// left page and right page object
    /// </summary>
    public GameObject objLeft, objRight;

    [HideInInspector]
    public NoteBookView view;

    private TweenRotation _TurnPage;
    /// <summary>
    /// Fetches the TweenRotation on this same object once and caches it.
    /// </summary>
    private TweenRotation TurnPage {
        get {
            if (_TurnPage == null)
                _TurnPage = this.gameObject.GetComponent<TweenRotation>();
            return _TurnPage;
        }
    }

    void Start() {
        Common.SetDepth(gameObject, 80);
    }

    private ItemContainer itemContainer;

    private NoteBookData statePage;

    private NoteBookData descPage;

    /// <summary>
    /// Both pages must be set before Refresh runs, because Refresh reads statePage.allCha and the
    /// descPage fields.
    /// </summary>
    public void SetData(NoteBookData statePage, NoteBookData descPage) {
        this.statePage = statePage;
        this.descPage = descPage;
        Refresh();
    }

    public void Refresh() {
        RefreshNoteBookItem();
        RefreshDesc();
    }

    public void RefreshNoteBookItem() {
        // The container is built once, on the first call; later calls only update its count and
        // rebuild it.
        if (itemContainer == null) {
            itemContainer = new ItemContainer(parent, "Prefab/UI/Widget/StateWidget", statePage.allCha.Count
                , TurnPageRefresh, 4);
			itemContainer.SetSize (135, 110);
            itemContainer.lineCount = 1;
        }
        itemContainer.SetDepth(100);
        itemContainer.count = statePage.allCha.Count;
        itemContainer.ExcuteContainer();
    }

    public void RefreshDesc() {
        lblDay.text = Common.GetDayStr("NoteBookDieWidget_1", descPage.day);
        // Tabs in the history text become line breaks on the label.
        lblEvent.text = descPage.history.Replace("\t", "\n");
        lblDesc.text = descPage.desc;
    }

    /// <summary>
    /// The index selects the character in statePage.allCha; scale 0.7 and zero rotation keep each
    /// widget small and upright under the turning page.
    /// </summary>
    private void TurnPageRefresh(int index, GameObject obj) {
        StateWidget widget = obj.GetComponent<StateWidget>();
        widget.transform.localScale = Vector3.one * 0.7f;
        widget.transform.localEulerAngles = Vector3.zero;
        widget.SetData(statePage.allCha[index], false, true, false, true);
    }

    //箭头点击事件
    public void OnClick_ArrowR() {
        // view is hidden from the Inspector, so code has to assign it before an arrow is clicked.
        view.RightClickStart();
    }

    public void OnClick_ArrowL() {
        view.LeftClickStart();
    }

    /// <summary>
    /// fm sets the starting side. With fm 0, the right page shows first and the left page takes
    /// over at 0.5 s, halfway through the 1 s rotation. At 1 s the completion callback runs and the
    /// widget hides itself.
    /// </summary>
    void TurnPageTween(float fm,float to, Action OnStart, Action OnCompelte) {

        OnStart();

        Timer.RunTimer(() => { objLeft.gameObject.SetActive(fm == 0); objRight.gameObject.SetActive(fm != 0); },0.5f);

        Timer.RunTimer(() => {
            OnCompelte();
            gameObject.SetActive(false);
        }, 1f);
        objLeft.gameObject.SetActive(fm != 0);
        objRight.gameObject.SetActive(fm == 0);
        this.gameObject.SetActive(true);
        gameObject.transform.eulerAngles = new Vector3(0, fm, 0);
        TurnPage.transform.GetComponent<UISprite>().alpha = 1;
        this.gameObject.SetActive(true);
        // The tween is rewound before its from and to values are replaced, so each turn restarts
        // at fm.
        TurnPage.ResetToBeginning();
        TurnPage.duration = 1f;
        TurnPage.from = new Vector3(0, fm, 0);
        TurnPage.to = new Vector3(0, to, 0);
        TurnPage.PlayForward();
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
