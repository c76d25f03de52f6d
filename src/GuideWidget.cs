/*
 * Runs a scripted tutorial on the home screen. StartGuide locks most colliders, loads a queue of
 * chat steps and plays an animator transition, whose callback pops the first step. Each step shows
 * a chat line, then ProcessGuideClick places a click marker on that step's target and re-enables
 * only the target's collider. A step advances either through OnClickNext (ignored for type 1
 * steps) or through a GuideComplete event whose key matches the step. When the queue is empty,
 * PreNextGuide unregisters the listener, and the feed guide also restores the locks and global
 * flags; currentGuide is the shared state read by the marker, the event handler and the chat
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuideWidget : MonoBehaviour, IEventHandler
{
    public UILabel guideContent;
    public UISprite guideContentBg;
    public UISprite avp;
    public UISprite click;
    public UISprite arrow;
    public GuideType currentType;
    public StateChangeAnimatorController animtor;

    /// <summary>
    /// Used as a FIFO queue: InitData refills it, and NextGuide removes index 0 for each step.
    /// </summary>
    private List<GuideData> chatDatas = new List<GuideData>();
    /// <summary>
    /// Null until the first NextGuide; later read by the chat callback, the blink tween's
    /// oncomplete and OnEvent.
    /// </summary>
    private GuideData currentGuide;

    /// <summary>
    /// InitData must run before _StartGuide, because the animator callback started there calls
    /// NextGuide, which reads chatDatas[0]. InitClick starts the blink tween that RefreshClick
    /// later pauses or resumes.
    /// </summary>
    public void StartGuide(GuideType type)
    {
        currentType = type;
        GameManager.isGuideState = true;
        // Removed again only in PreNextGuide, once the last step has passed.
        EventManager.instance.AddEventListener(EventEnum.GuideComplete, this);

        LockHelpView();

        ResetGuide();
        LocKAllDesk();
        InitClick();
        InitData();

        LockHomePage();
        LockHomePageHead();
        _StartGuide();
    }

    /// <summary>
    /// Centres the camera on the lead character, leaves feed mode, grants the tutorial items and
    /// hides the start button. After 0.5 s it plays the animator with false, and its callback
    /// activates this widget and shows the first step.
    /// </summary>
    private void GuideFeed()
    {
        CameraController.instance.LookPos(
            GameManager.instance.user.LeadCha.fairyActionController.gameObject.transform.position);
        UIController.instance.GetUI<HomePageView>().EndFeed();
        InitCha();
        UIController.instance.GetUI<HomePageView>().SetStartBtn(false);

        LocKAllDesk();
        LockHomePage();
        LockHomePageHead();

        Timer.RunTimer(() =>
        {
            animtor.ShowAnimator(false, () =>
            {
                gameObject.SetActive(true);
                NextGuide();
            });
        }, 0.5f);
    }

    /// <summary>
    /// Same start as GuideFeed but with no camera move, no items and no delay.
    /// </summary>
    private void GuideRepair()
    {
        LocKAllDesk();
        LockHomePage();
        LockHomePageHead();

        animtor.ShowAnimator(false, () =>
        {
            gameObject.SetActive(true);
            NextGuide();
        });
    }

    private void _StartGuide()
    {
        if (currentType == GuideType.Guide_Feed)
        {
            GuideFeed();
        }
        else
        {
            GuideRepair();
        }
    }

    private void ResetGuide()
    {
        guideContent.text = string.Empty;
        click.gameObject.SetActive(false);
    }

    public Character cha
    {
        get { return GameManager.instance.user.LeadCha; }
    }

    /// <summary>
    /// Lowers hunger by 50 and creates one each of items 101 and 119. Item 119 is the one the
    /// "UseItem" step later singles out through GetGuideObj(119).
    /// </summary>
    void InitCha()
    {
        cha.changeHungry(-50);
        GameManager.instance.user.inventory.CreateItem(101, 1);
        GameManager.instance.user.inventory.CreateItem(119, 1);
    }

    /// <summary>
    /// A looping 0-to-1 value tween named "clickTween" with an empty onupdate, so it serves only as
    /// a timer. Its oncomplete fires at the end of each 0.8 s loop and calls ClickSetSprite, which
    /// makes type 1 steps blink.
    /// </summary>
    private void InitClick()
    {
        var gameObj = click.gameObject;
        var hash = new Hashtable();
        hash.Add("name", "clickTween");
        hash.Add("loopType", iTween.LoopType.loop);
        hash.Add("from", 0);
        hash.Add("to", 1);
        hash.Add("time", 0.8);
        hash.Add("onupdate", (Action<object>)((obj) => { }));
        hash.Add("oncomplete", (Action<object>)((obj) => { ClickSetSprite(); }));
        iTween.ValueTo(gameObj, hash);
    }

    /// <summary>
    /// Type 0 hides the marker. Type 1 resumes the blink. Any other type pauses it and fixes the
    /// sprite on "click2".
    /// </summary>
    private void RefreshClick()
    {
        if (currentGuide.type == 0)
        {
            click.gameObject.SetActive(false);
        }
        else
        {
            if (currentGuide.type == 1)
            {
                iTween.Resume(click.gameObject);
            }
            else
            {
                iTween.Pause(click.gameObject);
                ClickSetSprite();
            }

            click.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Layer 0 (Default) objects live in the 3D scene: they are projected through the game camera
    /// to screen space, then into UI camera world space with z flattened to 0. Layer 5 (UI) objects
    /// use their position as is. Any other layer leaves the marker at Vector3.zero.
    /// </summary>
    private void SetClickPos(GameObject obj)
    {
        Vector3 pos = Vector3.zero;
        if (obj.layer == 0)
        {
            var screenPos = CameraManager.instance.gameCamera.WorldToScreenPoint(obj.transform.position);
            var worldPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
            worldPos.z = 0;
            pos = worldPos;
        }
        else if (obj.layer == 5)
        {
            pos = obj.transform.position;
        }

        click.transform.position = pos;
        click.gameObject.SetActive(true);
    }

    /// <summary>
    /// For type 1 steps, each call swaps click1 and click2. Other types always show click2.
    /// </summary>
    public void ClickSetSprite()
    {
        if (currentGuide.type == 1)
        {
            click.spriteName = click.spriteName.Equals("click1") ? "click2" : "click1";
        }
        else
        {
            click.spriteName = "click2";
        }
    }

    /// <summary>
    /// The upper bound is exclusive. Repair loads chat ids 9701–9705 (5 steps), and feed loads
    /// 9706–9717 (12 steps).
    /// </summary>
    void InitData()
    {
        chatDatas.Clear();
        if (currentType == GuideType.Guide_Repair)
        {
            for (int i = 9701; i < 9706; i++)
                chatDatas.Add(new GuideData(Common.GetChat(i)));
        }
        else
        {
            for (int i = 9706; i < 9718; i++)
                chatDatas.Add(new GuideData(Common.GetChat(i)));
        }
    }

    bool hasGuide()
    {
        return chatDatas.Count > 0;
    }

    /// <summary>
    /// Needs a non-empty queue. PreNextGuide checks hasGuide first, while the start paths and the
    /// "EndWood" step call this directly.
    /// </summary>
    void NextGuide()
    {
        currentGuide = chatDatas[0];
        chatDatas.RemoveAt(0);
        click.gameObject.SetActive(false);
        // "{0}" is filled with the lead character's last name. Both branches pass model 17, isLeft
        // false and showMask true, plus a callback that refreshes the marker and then handles the
        // step's key.
        if (currentGuide.chat.Contains("{0}"))
        {
            ShowTaskChat(string.Format(currentGuide.chat, GameManager.instance.user.LeadCha.chaData.lastName), 17,
                null, null, null, null, false, 1f, true, () =>
                {
                    RefreshClick();
                    ProcessGuideClick(currentGuide.guideKey);
                });
        }
        else
        {
            ShowTaskChat(currentGuide.chat, 17, null, null, null, null, false, 1f, true, () =>
            {
                RefreshClick();
                ProcessGuideClick(currentGuide.guideKey);
            });
        }
    }

    /// <summary>
    /// Besides showing the chat, records every message with its model id in the home history.
    /// </summary>
    void ShowTaskChat(string message, int modelId, string confirmLabel = null, Action confirm = null,
        string cancelLabel = null, Action cancel = null, bool isLeft = true, float iconScale = 1f,
        bool showMask = true, Action callBack = null)
    {
        TaskManager.ShowTaskChat(message, modelId, confirmLabel, confirm, cancelLabel, cancel, isLeft, iconScale,
            showMask, callBack);
        GameManager.instance.user.noteManager.AddHomeHistory(message,modelId);
    }

    /// <summary>
    /// For type 1 steps the arrow is hidden and this widget's collider is disabled, so only a
    /// GuideComplete event can advance them. Other types keep the widget clickable for OnClickNext.
    /// An empty key advances at once.
    /// </summary>
    void ProcessGuideClick(string key)
    {
        arrow.gameObject.SetActive(currentGuide.type != 1);
        LockSelf(currentGuide.type == 1);
        if (key == string.Empty)
        {
            click.gameObject.SetActive(false);
            OnClickNext();
        }
        else if (key == "Head")
        {
            SetClickPos(GameManager.instance.user.LeadCha.stateWidget.gameObject);
            LockHomePageHead(false);
        }
        else if (key == "201")
        {
            CameraController.instance.isPass = false;
            SetClickPos(CollisionModeManager.instance.GetDeskById(201).gameObject);
            LockHomePageHead();
            LockDesk(201, false);
        }
        else if (key == "Repair")
        {
            SetClickPos(UIController.instance.GetUI<DeskCreateView>().btnRepair);
            LockDeskCreateViewBlackBtn();
        }
        else if (key == "Hungry")
        {
            SetClickPos(GameManager.instance.user.LeadCha.stateWidget.hungry.gameObject);
        }
        else if (key == "506")
        {
            SetClickPos(CollisionModeManager.instance.GetDeskById(506).gameObject);
            LockDesk(506, false);
        }
        else if (key == "Degrees")
        {
            SetClickPos(UIController.instance.GetUI<HomePageView>().guidePos);
        }
        else if (key == "508")
        {
            SetClickPos(CollisionModeManager.instance.GetDeskById(508).gameObject);
            LockDesk(508, false);
            // Releases the camera lock once the marker reaches desk 508.
            CameraController.isLock = false;
        }
        else if (key == "Wood")
        {
            // Points at the first inventory slot and locks desk 508 again. After 0.2 s a looping
            // drag animation runs from that slot to desk 501, projected into UI space the same way
            // as SetClickPos.
            SetClickPos(UIController.instance.GetUI<HomePageView>().deskInventoryWidget.choose.GetFrist());
            LockDesk(508);

            Timer.RunTimer(() =>
            {
                Vector3 screenPos =
                    CameraManager.instance.gameCamera.WorldToScreenPoint(CollisionModeManager.instance.GetDeskById(501)
                        .gameObject.transform.position);
                var deskPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
                deskPos.z = 0;
                ShowFeedAnimation(UIController.instance.GetUI<HomePageView>().deskInventoryWidget.choose.GetFrist()
                    .transform.position, deskPos);
            }, 0.2f);
        }
        else if (key == "EndWood")
        {
            // Stops the drag animation, ends feed mode and moves straight to the next step without
            // waiting for a click.
            RemoveFeedAnimation();
            UIController.instance.GetUI<HomePageView>().EndFeed();
            NextGuide();
        }
        else if (key == "Start")
        {
            SetClickPos(UIController.instance.GetUI<HomePageView>().startBtn);
            UIController.instance.GetUI<HomePageView>().startBtn.GetComponent<BoxCollider>().enabled = true;
        }
        else if (key == "UseItem")
        {
            // Locks desk 506 and the state widget, and disables every inventory box except item
            // 119's. It then animates a drag from that item to the character's state widget.
            LockDesk(506);
            StateWidget.isLockStateWidget = true;
            UIController.instance.GetUI<HomePageView>().deskInventoryWidget.choose.ChangeBoxsState(false);
            UIController.instance.GetUI<HomePageView>().deskInventoryWidget.choose.GetGuideObj(119).GetComponent<BoxCollider>().enabled = true;
            ShowFeedAnimation(
                UIController.instance.GetUI<HomePageView>().deskInventoryWidget.choose.GetGuideObj(119).transform
                    .position, cha.stateWidget.transform.position);
        }
        else if (key == "EndUseItem")
        {
            // Places the marker on desk 507 but leaves that desk's collider as it is.
            LockHomePageHead();
            RemoveFeedAnimation();
            UIController.instance.GetUI<HomePageView>().EndFeed();
            SetClickPos(CollisionModeManager.instance.GetDeskById(507).gameObject);
        }
        else if (key == "Help")
        {
            LockHelpView(false);
            SetClickPos(CollisionModeManager.instance.transform.Find("SceneFun").Find("SF_AvpHelp").gameObject);
        }
    }

    /// <summary>
    /// Does nothing before the first step and on type 1 steps, which only events may advance.
    /// </summary>
    public void OnClickNext()
    {
        if (currentGuide == null || currentGuide.type == 1) return;
        PreNextGuide();
    }

    /// <summary>
    /// When the queue is empty, only the feed guide restores desks, home page buttons, flags and
    /// the start button. The repair guide just plays the animator with true, leaving the locks and
    /// isGuideState as set.
    /// </summary>
    public void PreNextGuide()
    {
        if (hasGuide())
        {
            NextGuide();
        }
        else
        {
            EventManager.instance.RemoveEventListener(EventEnum.GuideComplete, this);
            gameObject.SetActive(false);
            if (currentType == GuideType.Guide_Feed)
            {
                ResetLock();
                GameManager.isGuideState = false;
                StateWidget.isLockStateWidget = false;
                CameraController.isLock = false;
                GameReach.instance.CompleteGameGuide();
                UIController.instance.GetUI<HomePageView>().SetStartBtn(true);
            }
            else
            {
                animtor.ShowAnimator(true, () =>
                {
                });
            }
        }
    }

    /// <summary>
    /// Advances when the event key matches the current step's key or equals "Next". "EndHelp" only
    /// hides the marker and keeps the current step.
    /// </summary>
    public void OnEvent(EventEnum e, Character character = null, object obj = null)
    {
        if (e == EventEnum.GuideComplete)
        {
            string key = (string)obj;
            if (key.Equals(currentGuide.guideKey) || key == "Next")
            {
                PreNextGuide();
            }
            else if (key == "EndHelp")
            {
                click.gameObject.SetActive(false);
            }
        }
    }

    void TweenScaleDesk(int deskId)
    {
        var desk = CollisionModeManager.instance.GetDeskById(deskId);
        Common.TweenScaleChange(desk.gameObject);
    }

    /// <summary>
    /// Like the other Lock helpers, isLock true disables the collider and false enables it.
    /// </summary>
    void LockHelpView(bool isLock = true)
    {
        CollisionModeManager.instance.transform.Find("SceneFun/SF_AvpHelp").GetComponent<BoxCollider>().enabled =
            !isLock;
    }

    /// <summary>
    /// Disables every scene desk. ResetLock re-enables them all at the end of the feed guide.
    /// </summary>
    void LocKAllDesk()
    {
        CollisionModeManager.instance.ChangeSceneDeskActiveState(false);
    }

    /// <summary>
    /// Covers the start button plus the GameSet and Inventory buttons under "Left Buttons".
    /// </summary>
    void LockHomePage(bool isLock = true)
    {
        HomePageView home = UIController.instance.GetUI<HomePageView>();
        home.startBtn.GetComponent<BoxCollider>().enabled = !isLock;
        home.transform
            .Find("Left Buttons")
            .Find("GameSet")
            .GetComponent<BoxCollider>().enabled = !isLock;
        home.transform
            .Find("Left Buttons")
            .Find("Inventory")
            .GetComponent<BoxCollider>().enabled = !isLock;
    }

    void LockHomePageHead(bool isLock = true)
    {
        GameManager.instance.user.LeadCha.fairyActionController.GetComponent<BoxCollider>().enabled = !isLock;
        GameManager.instance.user.LeadCha.stateWidget.GetComponent<BoxCollider>().enabled = !isLock;
    }

    void LockDesk(int deskId, bool isLock = true)
    {
        CollisionModeManager.instance.GetDeskById(deskId).GetComponent<BoxCollider>().enabled = !isLock;
    }

    /// <summary>
    /// Toggles the widget's own collider, which is what lets taps on it count as clicks.
    /// </summary>
    void LockSelf(bool isLock = true)
    {
        gameObject.GetComponent<BoxCollider>().enabled = !isLock;
    }

    void LockDeskCreateViewBlackBtn(bool isLock = true)
    {
        UIController.instance.GetUI<DeskCreateView>().blackBtn.GetComponent<BoxCollider>().enabled = !isLock;
    }

    /// <summary>
    /// Stops only "feedTween", so the blink tween stays paused until RefreshClick resumes it.
    /// </summary>
    void RemoveFeedAnimation()
    {
        iTween.StopByName(click.gameObject, "feedTween");
    }

    void ResetLock()
    {
        CollisionModeManager.instance.ChangeSceneDeskActiveState(true);
        LockHomePage(false);
        LockDeskCreateViewBlackBtn(false);
    }

    /// <summary>
    /// Pauses the blink and moves the marker from fm to to over 3 s, after a 0.2 s delay, with
    /// cubic easing, on a loop. The sprite switches to click1 at the start and click2 at the end,
    /// so each loop looks like press, drag, release. onupdate receives a Vector3 because from and
    /// to are Vector3.
    /// </summary>
    void ShowFeedAnimation(Vector3 fm, Vector3 to)
    {
        LockHomePageHead(false);

        iTween.Pause(click.gameObject);
        click.transform.position = fm;
        var gameObj = click.gameObject;
        var hash = new Hashtable();
        hash.Add("name", "feedTween");
        hash.Add("looptype", iTween.LoopType.loop);
        hash.Add("easetype", iTween.EaseType.easeInOutCubic);
        hash.Add("from", fm);
        hash.Add("to", to);
        hash.Add("time", 3f);
        hash.Add("delay", 0.2f);
        hash.Add("onstart", (Action<object>)((obj) =>
        {
            click.spriteName = "click1";
        }));
        hash.Add("onupdate", (Action<object>)((obj) =>
        {
            click.transform.position = (Vector3) obj;
        }));
        hash.Add("oncomplete", (Action<object>)((obj) =>
        {
            click.spriteName = "click2";
        }));
        iTween.ValueTo(gameObj, hash);
    }

    /// <summary>
    /// Fades avp's alpha from fm to to over 0.2 s. complete is invoked with no null check, so
    /// callers must pass a delegate.
    /// </summary>
    public void ShowAvpAnimation(float fm, float to, Action complete)
    {
        avp.gameObject.SetActive(true);
        avp.alpha = fm;
        TweenCenter.ValueTo(avp.gameObject, fm, to, 0.2f,delay:0, update: f =>
        {
            avp.alpha = (float)f;
        }, complete: (obj) =>
        {
            complete();
        });
    }

    /// <summary>
    /// Editor context-menu helper that places the marker on a child of "SceneFun".
    /// </summary>
    [ContextMenu("Test")]
    public void Test()
    {
        SetClickPos(CollisionModeManager.instance.transform.Find("SceneFun").Find("AvpHelp").gameObject);
    }

    public enum GuideType
    {
        Guide_Repair,
        Guide_Feed,
    }
}

/// <summary>
/// Parses strings of the form "chat_key_type". For example, "Tap here_Head_1" gives chat "Tap
/// here", key "Head" and type 1. Because the split is on '_', chat text can contain no underscore,
/// and parts after the third are ignored.
/// </summary>
public class GuideData
{
    public string chat;
    public string guideKey = string.Empty;
    public int type;

    public GuideData(string str)
    {
        var datas = str.Split('_');
        chat = datas[0];
        if (datas.Length > 1)
        {
            // With no key part, guideKey stays empty, so ProcessGuideClick advances the step
            // immediately.
            guideKey = datas[1];
        }
        // A missing or empty type part leaves type at 0, which hides the marker. Non-numeric text
        // makes int.Parse throw.
        if (datas.Length > 2 && !string.IsNullOrEmpty(datas[2]))
        {
            type = int.Parse(datas[2]);
        }
    }
}
