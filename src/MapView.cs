/*
 * Drives the ruins map screen: each MapBtn stands for one ruin keyed by ID. A click on a MapBtn
 * goes through MapView, which moves the selection marker, fills the side panel, shows or hides
 * roads and enables or greys the go button. The last selected ID lives in btnsController.PerID and
 * is copied to GameManager.instance.PerID when leaving by back or go. Time checks compare a ruin's
 * allTime against the hours left before GameManager.dayEndHour.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapBtn : MonoBehaviour
{
    public int ID;
    BtnsController _btnController;

    /// <summary>
    /// 刷新文本
    /// </summary>
    public void RefresLange()
    {
        // The ruin name is written into the first child label only for awakened ruins with a
        // nonzero ID, but the backing sprite is resized in every case.
        if (GameManager.instance.user.isAwakeRuins(ID))
        {
            UILabel[] labels = this.transform.GetComponentsInChildren<UILabel>();
            if (labels.Length > 0 && ID != 0)
                labels[0].text = data.name;
        }
        UISprite sprite = transform.Find("Sprite").GetComponent<UISprite>();
        UILabel label = sprite.transform.Find("Label").GetComponent<UILabel>();
        // The sprite is kept 25 units wider than its label, so a 100 wide label gives a 125 wide
        // sprite.
        sprite.width = label.width + 25;
    }

    /// <summary>
    /// This looks up ruinesDic by ID on every access, so it throws if ID is not a key there.
    /// </summary>
    public RuinesRewardData data { get { return GameDataManager.instance.ruinesDic[ID]; } }

    /// <summary>
    /// Fetched from the MapView UI on first use and cached in _btnController afterwards.
    /// </summary>
    private BtnsController btnController
    {
        get
        {
            if (_btnController == null)
            {
                _btnController = UIController.instance.GetUI<MapView>().btnsController;
            }
            return _btnController;
        }
    }

    public void OnClick_Btn()
    {
        // Re-clicking the ruin that is already selected does nothing, and so does any click while
        // roadController reports isShowing.
        if (btnController.PerID == ID || UIController.instance.GetUI<MapView>().roadController.isShowing)
            return;
        AudioManager.PlaySFX(SoundID.UI_select_a);
       
        // Order matters here. The selection and panel are updated first. Then the road to the new
        // ruin is shown and the road to the previous ruin is hidden, each only if that ID is not
        // in gitRuinesRoadList. PerID is overwritten only after its old value has been used for
        // hiding.
        UIController.instance.GetUI<MapView>().SetChooseRuines(ID, this.transform.position);
        if (!GameManager.instance.user.gitRuinesRoadList.Contains(ID))
            UIController.instance.GetUI<MapView>().roadController.ShowRoad(ID);
        if (!GameManager.instance.user.gitRuinesRoadList.Contains(btnController.PerID))
            UIController.instance.GetUI<MapView>().roadController.HideRoad(btnController.PerID);

        btnController.PerID = ID;

        UIController.instance.GetUI<MapView>().RefreshBtnStatus(ID);
        Debug.Log("BtnsController.Instance.PerID:\t" + btnController.PerID + "\tID:\t" + ID);
    }
}

public class MapView : UIView, ClearInterface
{
    public UILabel name;
    public UILabel progress;
    public UILabel time;
    public UILabel desc;
    public GameObject SelectPoint;
    public GameObject Btn_Go;
    public Transform stateWidgetParent;

    public int chooseId;

    StateWidget stateWidget;

    public BtnsController btnsController;
    public RoadController _roadController;
    /// <summary>
    /// RoadController is initialised lazily: an empty RoadDic triggers Init on first access, so
    /// callers always get a filled controller.
    /// </summary>
    public RoadController roadController
    {
        get
        {
            if (_roadController.RoadDic.Count == 0)
            {
                _roadController.Init();
            }
            return _roadController;
        }
    }

    public UIRect background;

    public UILabel UIL_UnlockWarning;

    protected override void OnWillShow()
    {
        //防止找不到id的情况出现
        if (!GameDataManager.instance.ruinesDic.ContainsKey(chooseId))
        {
            chooseId = 0;
            GameManager.instance.PerID = 0;
            btnsController.PerID = 0;
        }

        RefreshMap();
        ClearNotice();

        //将背景设置为地图大小
        background.SetAnchor(MainUI.instance.gameObject.transform);
        background.topAnchor.absolute = 20;
        background.leftAnchor.absolute = -20;
        background.rightAnchor.absolute = 20;
        background.bottomAnchor.absolute = -20;
        background.updateAnchors = UIRect.AnchorUpdate.OnUpdate;

        // The state widget is loaded once and reused on later shows.
        if (stateWidget == null)
        {
            stateWidget = ResourcesManager.LoadGameWidget<StateWidget>(stateWidgetParent);
        }
        stateWidget.SetData(GameManager.instance.chooseCha, true, false, true,false);
        AudioManager.PlaySFX(SoundID.UI_open);
        UIL_UnlockWarning.gameObject.SetActive(false);
    }

    protected override void OnHideDone()
    {
        base.OnHideDone();
        // Clears the isPass flag that OnClick_Back sets before hiding this view.
        CameraController.instance.isPass = false;
    }

    public override void OnBackPressed()
    {
        OnClick_Back();
    }

    /// <summary>
    /// 进入地图后第一次加载数据
    /// </summary>
    public void FristComeinMap()
    {
        btnsController.FristComeinMap();
        roadController.FristComeinMap();
    }
    /// <summary>
    /// 刷新地图
    /// </summary>
    void RefreshMap()
    {
        btnsController.Refresh();
    }

    public void SetChooseRuines(int id, Vector3 Pos)
    {
        chooseId = id;
        this.SelectPoint.transform.position = Pos;
        this.SelectPoint.GetComponent<SelectPoint>().ResetToStart();
        RefreshNotice();
    }
    /// <summary>
    /// 返回家园
    /// </summary>
    public void OnClick_Back()
    {
        if (!CanClick)
            return;
        CameraController.instance.isPass = true;
       
        // Passes the current selection back to GameManager so it can be restored later.
        GameManager.instance.PerID = btnsController.PerID;
      
        UIController.instance.Hide<MapView>();
        UIController.instance.Show<HomePageView>();
        AudioManager.PlaySFX(SoundID.UI_close);
    }


    public void SetBtnGrey()
    {
        UIWidgetTools.ChangeObjectEnable(false, this.Btn_Go);
    }

    public void SetBtnNormal()
    {
        UIWidgetTools.ChangeObjectEnable(true, this.Btn_Go);
    }

    public bool CheckTimeEnough(int ID)
    {
        if (GameDataManager.instance.ruinesDic.ContainsKey(ID))
            return GameManager.dayEndHour - GameManager.instance.currentHour >= GameDataManager.instance.ruinesDic[ID].allTime;
        Watchdog.LogError("Error", "[MapVIew] {CheckTimeEnough} ruinesDic key not found, key:" + ID);
        return false;
    }

    /// <summary>
    /// There are three outcomes. Awakened with enough time gives a normal button. Awakened but
    /// short of time gives a grey button with no warning. Not awakened gives a grey button and
    /// shows the unlock warning.
    /// </summary>
    public void RefreshBtnStatus(int ID)
    {
        if (GameManager.instance.user.isAwakeRuins(ID))
        {
            if (CheckTimeEnough(ID))
            {
                SetBtnNormal();
            }
            else
            {
                SetBtnGrey();       //不够时间
            }
            UIL_UnlockWarning.gameObject.SetActive(false);
        }
        else
        {
            SetBtnGrey();           //没有解锁
            UIL_UnlockWarning.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 前往探险，筛选装备
    /// </summary>
    public void OnClick_Go()
    {
        // ID 0 means nothing is selected.
        if (chooseId == 0 || !GameDataManager.instance.ruinesDic.ContainsKey(chooseId))
        {
            return;
        }
       
        // What is handed to exploreController is the result of GetCopy, not the dictionary entry
        // itself.
        RuinesRewardData data = GameDataManager.instance.ruinesDic[chooseId].GetCopy();
        // This repeats the time test here because a greyed button alone does not stop this handler
        // from running.
        if (data.allTime > GameManager.dayEndHour - GameManager.instance.currentHour)
        {
            return;
        }
        //需要消费心情
        if (!GameManager.instance.chooseCha.CheckMood(data.moveTime, true, false))
        {
            return;
        }

        GameManager.instance.exploreController.data = data;

        // The selection is recorded before the inventory selection view opens.
        GameManager.instance.PerID = btnsController.PerID;
        UIController.instance.Show<ExploreInventorySelectView>();
    }

    /// <summary>
    /// 清空右侧介绍
    /// </summary>
    public void ClearNotice()
    {
        // With no selection, the panel shows localized placeholder texts and an empty progress
        // line.
        if (chooseId == 0)
        {
            name.text = Common.L("MapView_1");
            time.text = Common.L("MapView_2");
            desc.text = Common.L("MapView_3");
            progress.text = string.Empty;
        }
        else
        {
            RefreshNotice();

        }
        // The marker is moved to the button for chooseId, including 0, so MapBtnDic must hold that
        // key.
        this.SelectPoint.transform.position = btnsController.MapBtnDic[chooseId].transform.position;

    }

    public void RefreshNotice()
    {
        // This throws if chooseId is not in ruinesDic, which is why OnWillShow resets unknown IDs
        // first.
        RuinesRewardData data = GameDataManager.instance.ruinesDic[chooseId];
        name.text = data.name;
        // The duration is wrapped in a color tag when the ruin needs more hours than remain in the
        // day.
        if (data.allTime > GameManager.dayEndHour - GameManager.instance.currentHour)
        {
            time.text = Common.L("MapView_4") + " [C81919FF]" + data.allTime + Common.L("Public_Hour") + "[-]";
        }
        else
        {
            time.text = Common.L("MapView_4") + " " + data.allTime + Common.L("Public_Hour");
        }
        desc.text = data.desc;
        progress.text = Common.L("MapView_5")+" " + GameManager.instance.user.GetRuinesExploreRatio(data.id) + "%";
    }


    public void ResetView()
    {
        FristComeinMap();
    }
    public override void RefreshLanguage()
    {
        base.RefreshLanguage();
        // Passes the language refresh on to every map button so their labels and sprite widths
        // update.
        foreach(var item in btnsController.MapBtnDic.Values)
        {
            item.RefresLange();
        }
    }
}
