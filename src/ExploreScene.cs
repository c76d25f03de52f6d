/*
 * Drives a secondary exploration view: the explore controller's character walks or idles over a
 * background, shown either in a small corner viewport or full screen. ExploreScene is a singleton
 * that moves that character under its "Scene/Chas" node, places it at fixed local points, and
 * switches the background between paused, moving and exploring states. Showing and hiding fade the
 * character and background alpha over a given time and share the isChangeExploreAlpha and
 * isHideExploreScene flags. Completion callbacks run on a timer 0.1 s after the fade time.
 * RewardPoint objects are spawned, one per reward of the current ruin, and listen for click
 * events; a click reaches the explore controller unless the point is spent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ExploreScene : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened ExploreScene.
	/// </summary>
	public static ExploreScene instance;
    public Camera exploreCamera;
    [HideInInspector]
    public Transform chaParent;
    [HideInInspector]
    public Vector3 playInitPos = new Vector3(-3,1.5f,0);
    [HideInInspector]
    public Vector3 enemyInitPos = new Vector3(15,1.5f,0);
    [HideInInspector]
    public Vector3 playBasePos = new Vector3(3, 1.5f, 0);
    [HideInInspector]
    public Vector3 enemyBasePos = new Vector3(8, 1.5f, 0);
    public BackgroundController exploreBackGround;
    /// <summary>
    /// Filled by CreateRewardPoint. ClearRewardPosint destroys the listed points and empties the
    /// list.
    /// </summary>
    public List<RewardPoint> rewardPointList = new List<RewardPoint>();

    /// <summary>
    /// True while a checked show or hide is pending. It returns to false when that call's callback
    /// fires, at once when no callback is given, or on Reset.
    /// </summary>
    public bool isChangeExploreAlpha;

    /// <summary>
    /// Records the direction of the last request: true after HideExploreScene, false after a
    /// ShowExploreScene that did not return early.
    /// </summary>
    public bool isHideExploreScene;

    void Awake()
    {
        instance = this;
        // PreInit deactivates the object, so the scene stays hidden until Init or a ContinueGame
        // method turns it on.
        PreInit();
    }

    /// <summary>
    /// Read through GameManager on every access, so this and cha always reflect the current
    /// controller and character.
    /// </summary>
    ExploreController exploreController
    {
        get
        {
            return GameManager.instance.exploreController;
        }
    }

    Character cha
    {
        get
        {
            return exploreController.cha;
        }
    }

    void PreInit()
    {
        chaParent = transform.Find("Scene").Find("Chas");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Restores a saved state in the small window: paused ground, and the character idle at
    /// playBasePos facing right.
    /// </summary>
    public void ContinueGameInitExploreScene_Move()
    {
        exploreBackGround.Init();
        exploreBackGround.StartExploreGroundPause();

        // The character must be parented to chaParent, because the show and hide fades only touch
        // it when its parent is chaParent.
        cha.actionController.transform.parent = chaParent;
        cha.actionController.transform.localPosition = playBasePos;
        cha.actionController.ChangeDirection("r");
        cha.actionController.StartIdle();
        exploreCamera.gameObject.SetActive(true);

        ShowWindosMode();
        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Same restore as the _Move variant, but the character stands at enemyBasePos facing left.
    /// </summary>
    public void ContinueGameInitExploreScene_Black()
    {
        exploreBackGround.Init();
        exploreBackGround.StartExploreGroundPause();

        cha.actionController.transform.parent = chaParent;
        cha.actionController.transform.localPosition = enemyBasePos;
        cha.actionController.ChangeDirection("l");
        cha.actionController.StartIdle();
        exploreCamera.gameObject.SetActive(true);

        ShowWindosMode();
        gameObject.SetActive(true);
    }

    public void HideReward()
    {
        foreach(var point in rewardPointList)
        {
            point.TweenHide();
        }
    }

    public void ShowReward()
    {
        foreach (var point in rewardPointList)
        {
            point.TweenShow();
        }
    }

    /// <summary>
    /// Restores a save made mid-exploration: exploring background, full-screen view, the in-game
    /// camera turned off and the reward points respawned.
    /// </summary>
    public void ContinueGameInitExploreScene_Explore()
    {
        exploreBackGround.Init();
        exploreBackGround.StartExploreExploring();

        cha.actionController.transform.parent = chaParent;
        cha.actionController.transform.localPosition = playBasePos;
        cha.actionController.ChangeDirection("r");
        cha.actionController.StartIdle();
        exploreCamera.gameObject.SetActive(true);
        ShowViewMode();

        CameraManager.instance.GO_ingameCam.gameObject.SetActive(false);
        exploreCamera.gameObject.SetActive(true);
        CreateRewardPoint();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Fresh entry into the small window: the ground scrolls and the character plays its moving
    /// animation at playBasePos.
    /// </summary>
    public void Init()
    {
        gameObject.SetActive(true);
        exploreBackGround.Init();
        exploreBackGround.StartExploreGroundMove();

        cha.actionController.nav.enabled = false;
        cha.actionController.transform.parent = chaParent;
        cha.actionController.transform.localPosition = playBasePos;
        cha.actionController.ChangeDirection("r");
        cha.actionController.StartMoving();
        exploreCamera.gameObject.SetActive(true);

        ShowWindosMode();

        // While the AVP complaint is showing, the scene is hidden at once (f = 0 deactivates it).
        // Otherwise it fades in over 0.5 s, and the explore hour label is refreshed about 0.6 s
        // later.
        if (!ComplainManager.isShowingAVPComplain)
            ShowExploreScene(0.5f, () => 
            {
                UIController.instance.GetUI<HomePageView>().RefreshExploreHourLbl();
            });
        else
        {
            HideExploreScene(0f);
        }
    }

    /// <summary>
    /// Spawns one prefab per entry of the current ruin's rewards dictionary. The entry key becomes
    /// pointId, which RewardPoint.data uses to read the same dictionary again.
    /// </summary>
    public void CreateRewardPoint()
    {
        var points = transform.Find("Scene").Find("Rewards");
        rewardPointList.Clear();
        foreach(var reward in GameManager.instance.user.gitRuinesDic[exploreController.data.id].rewards)
        {
            var go = ResourcesManager.LoadGameObject( "Prefab/Explore/RewardPoint");
            var point = go.GetComponent<RewardPoint>();
            // Init then sets localPosition, so each point is placed relative to the Rewards node.
            go.transform.parent = points;
            point.Init(reward.Key);
            rewardPointList.Add(point);
        }
    }

    /// <summary>
    /// Switches to exploring: the in-game camera is turned off, and the character is put back at
    /// playBasePos facing right. ShowExploreScene(0f) makes everything fully opaque at once.
    /// </summary>
    public void OnStartExplore()
    {
        CameraManager.instance.GO_ingameCam.gameObject.SetActive(false);
        cha.actionController.transform.localPosition = playBasePos;
        cha.actionController.ChangeDirection("r");

        ShowExploreScene(0f);
        exploreCamera.gameObject.SetActive(true);

        exploreBackGround.ChangeShowState(false);
    }

    /// <summary>
    /// Moves into full-screen view with the background paused and hidden and the character idle at
    /// playBasePos.
    /// </summary>
    public void StartEnterExploreView()
    {
        HideExploreScene(0.2f);
        exploreBackGround.Pause();
        exploreBackGround.ChangeShowState(false);

        cha.actionController.StartIdle();
        cha.actionController.transform.localPosition = playBasePos;
        ShowViewMode();

        ShowExploreScene(0.2f);
    }

    /// <summary>
    /// Nested chain back to the home screen. The mask fades in over 0.2 s; the scene hides over 0.1
    /// s, with its callback about 0.2 s later. The background, character and cameras are then reset
    /// to the small window. The scene fades in over 0.2 s and the mask fades out over 0.2 s.
    /// Finally the home page shows, and either a death check runs or the explore run resumes.
    /// </summary>
    public void StartEndExploreView()
    {
        Reset();

        MainUI.instance.ShowStartMask( 0.2f, () => 
        {

            MainUI.instance.ResumeBlood();
            exploreController.ClaerChatWidget();
            UIController.instance.Hide<ExploreRecView>();

            HideExploreScene(0.1f, () => 
            {
                exploreBackGround.ReSet();
                exploreBackGround.ChangeShowState(true);
                // The character may have died during exploration, so only a living one is
                // repositioned.
                if (cha != null && cha.isAlive)
                {
                    cha.actionController.transform.localPosition = enemyBasePos;
                    cha.actionController.StartIdle();
                }
                CameraController.instance.ResetCameraToZero();
                CameraManager.instance.GO_ingameCam.gameObject.SetActive(true);
                ShowWindosMode();
                ShowExploreScene(0.2f, () => 
                {

                    MainUI.instance.HideStartMask(0.2f, () => 
                    {
                        UIController.instance.GetUI<HomePageView>().RefreshExploreHourLbl();
                UIController.instance.Show<HomePageView>();
                        if (GameManager.instance.deathManager.hasDeathCha())
                        {
                            GameManager.instance.deathManager.CheckDeath();
                        }
                        else
                        {
                            GameManager.instance.ExploreRunGame();
                        }
                    });
                });
            });
        });

        
    }

    public void Reset()
    {
        ClearRewardPosint();
        isChangeExploreAlpha = false;
    }

    public void ClearRewardPosint()
    {
        foreach(var point in rewardPointList)
        {
            point.Clear();
        }
        rewardPointList.Clear();
    }

    /// <summary>
    /// f is the fade time in seconds, and f = 0 deactivates the object at once. With isCheck false,
    /// the HomePageView.isShowConsumeGroup gate is bypassed and isChangeExploreAlpha is not raised.
    /// When the gate blocks, nothing fades, but the flags and the callback are still handled.
    /// </summary>
    public void HideExploreScene(float f = 0f, Action hideComplete  = null, bool isCheck = true )
    {
        isHideExploreScene = true;
        if (isCheck)
        {
            isChangeExploreAlpha = true;
        }

        if (!HomePageView.isShowConsumeGroup || !isCheck)
        {
            if (f == 0)
            {
                gameObject.SetActive(false);
            }

            if (cha != null && cha.isAlive && cha.actionController.transform.parent == chaParent)
            {
                cha.actionController.ChangeChaAlpha(1f, 0f, f, 0f);
            }

            // The label's alpha is set to the fade time itself: a 0.2 s hide leaves it at 0.2, and
            // an instant hide leaves it at 0.
            UIController.instance.GetUI<HomePageView>().exploreHourLabel.alpha = f;

            exploreBackGround.ChangeAlpha(1f, 0f, f);
        }
        
        // The callback waits f + 0.1 s; for example, f = 0.2 fires after 0.3 s, on a timer named
        // "HideExploreScene" attached to this object.
        if (hideComplete != null)
            Timer.RunTimer(gameObject, () => 
            {
                hideComplete();
                isChangeExploreAlpha = false;
            }, f+0.1f, null, "HideExploreScene");
        else
        {
            isChangeExploreAlpha = false;
        }

    }

    public void ShowExploreScene(float f, Action showComplete = null, bool isCheck = true )
    {

        // Returning here skips every flag change, and showComplete is never invoked.
        if (exploreController.isExploreOverOutScene)
            return;

        isHideExploreScene = false;
        if (isCheck)
        {
            isChangeExploreAlpha = true;
        }

        if (!HomePageView.isShowConsumeGroup || !isCheck)
        {
            // The instant path returns before the callback block, so any showComplete passed with
            // f = 0 is not run.
            if (f == 0)
            {
                if (cha != null && cha.isAlive)
                {
                    cha.actionController.SetChaAlpha(1f);
                }
                exploreBackGround.SetRendersAlpha(1f);
                gameObject.SetActive(true);
                isChangeExploreAlpha = false;
                return;
            }


            gameObject.SetActive(true);
            if (cha != null && cha.isAlive && cha.actionController.transform.parent == chaParent)
            {
                // Alpha is forced to 0 first, so the fade always starts from transparent even if
                // an earlier hide was interrupted.
                cha.actionController.SetChaAlpha(0f);
                cha.actionController.ChangeChaAlpha(0, 1f, f, 0f);
            }

            exploreBackGround.SetRendersAlpha(0f);

            exploreBackGround.ChangeAlpha(0f, 1f, f);
        }

        if (showComplete != null)
            Timer.RunTimer(gameObject, () => 
            {
                showComplete();
                isChangeExploreAlpha = false;
            }, f+0.1f, null, "ShowExploreScene");
        else
        {
            isChangeExploreAlpha = false;
        }
    }

    public void UpdateChaPos()
    {

    }

    [ContextMenu("ShowViewMode")]
    public void ShowViewMode()
    {
        // Full-screen view at camera depth 5. The scene is pushed to z 63 on iPad and to z 47
        // elsewhere.
        transform.Find("Scene").transform.localPosition = new Vector3(0, 0, Common.isIpad()?63f:47f);
        exploreCamera.rect = new Rect(new Vector2(0.005f, 0.005f), new Vector2(1, 1));
        exploreCamera.depth = 5;
    }

    [ContextMenu("ShowWindosMode")]
    public void ShowWindosMode()
    {
        transform.Find("Scene").transform.localPosition = new Vector3(0, 0, 47f);
        // Corner window near the bottom-left: 30% wide (40% on iPad) and 30% high, drawn at depth
        // 15 so it renders over lower-depth cameras.
        exploreCamera.rect = new Rect(new Vector2(0.005f, 0.005f),  new Vector2(Common.isIpad()?0.4f:0.3f, 0.3f));
        exploreCamera.depth = 15;
    }


    public float ChaMoveOut()
    {
        cha.actionController.ChangeDirection("l");
        cha.actionController.StartMoving();
        // Speed is 2 units per second. From playBasePos (3, 1.5, 0) to playInitPos (-3, 1.5, 0),
        // the distance is 6, so the walk takes 3 s. Callers get this time back to schedule
        // follow-ups.
        float moveTime = (Vector3.Distance(cha.actionController.transform.localPosition, playInitPos) / 2);
        TweenCenter.LocalMove(cha.actionController.gameObject, playInitPos, moveTime, obj => 
        {
        });
        return moveTime;
    }

    public void MoveOverEnterExplore()
    {
        // The game stays paused while the character tweens to enemyBasePos over 1 s, and resumes
        // on arrival. Meanwhile the scene fades out over 0.5 s, and the mask starts about 0.6 s
        // in.
        GameManager.instance.Pause(false);
        exploreBackGround.Pause();
        TweenCenter.LocalMove(cha.actionController.gameObject, enemyBasePos, 1f, obj => 
            {
            GameManager.instance.Resume(false);
            });
        HideExploreScene(0.5f, () => 
        {
            MainUI.instance.ShowStartMask(0.2f, () => 
            {
            });
        });
    }

    public void ExploreOverEnterScene( Action action = null)
    {
        exploreBackGround.Pause();
        
        Timer.RunTimer(() => 
        {
            HideExploreScene(0.2f, () => 
            {
                iTween.StopByName(cha.actionController.gameObject, "ExploreOverEnterScene");
                
                if (action != null)
                {
                    action();
                }
            });
        }, 1f, null);

        // The linear 3 s walk is named so the hide callback can stop it. The 1 s timer plus the
        // 0.2 s fade plus 0.1 s means it is cut off about 1.3 s in, before action runs.
        iTween.MoveTo(cha.actionController.gameObject, iTween.Hash("easetype", 
        iTween.EaseType.linear, "islocal", true, "time", 3f, "position", playInitPos
                , "name", "ExploreOverEnterScene"));
    }
}

/// <summary>
/// A reward marker placed from ruin data. It plays an effect while claimable and forwards clicks to
/// the explore controller until RewardOver marks it spent.
/// </summary>
public class RewardPoint : MonoBehaviour, IEventHandler
{
    [HideInInspector]
    public int pointId;

    public EffectsController effect;

    public bool isNullPoint = false;

    public Renderer render;

    [HideInInspector]
    public RuinesPointData data
    {
        get
        {
            // Looked up on every access, so it always reads the live entry for pointId in the
            // current ruin.
            return GameManager.instance.user.gitRuinesDic[GameManager.instance.exploreController.data.id].rewards[pointId];
        }
    }

	public void Init(int pointId)
	{
        this.pointId = pointId;

        // The point's pointX and pointY become local x and y, with z at 0.
        gameObject.transform.localPosition = new Vector3(data.pointX, data.pointY);

        // A freshly initialized point is always claimable, and its effect plays.
        isNullPoint = false;
        if (!isNullPoint)
            effect.Play();
        else
            effect.Stop();

        // Paired with the removal in Clear; each point stays registered until then.
        EventManager.instance.AddEventListener(EventEnum.ClickExploreReward, this);
	}

    public void Active()
    {
        if (isNullPoint)
        {
            isNullPoint = false;
            effect.Play();
        }
    }

    public void OnEvent(EventEnum e, Character character = null, object obj = null)
    {
        // The click event is broadcast to every point, and each one compares the payload to its
        // own GameObject, so only the clicked point reacts.
        if (obj is GameObject && (GameObject)obj == gameObject)
		{
            OnClickRward();
		}
    }

    [ContextMenu("TweenShow")]
    public void TweenShow()
    {
        // Fades _TintColor over 1 s with all four channels equal to t, from transparent black to
        // opaque white. TweenHide runs the reverse.
        iTween.ValueTo(gameObject, new Hashtable() 
            {
                { "from", 0f}, 
                { "to", 1f }, 
		        { "time", 1f},
                { "onupdate", (Action<System.Object>)(obj =>
                {
                    var t = (float) obj;
                    render.material.SetColor("_TintColor", new Color(t, t, t,t));
                })}
            });

    }

    [ContextMenu("TweenHide")]
    public void TweenHide()
    {
        iTween.ValueTo(gameObject, new Hashtable() 
            {
                { "from", 1f}, 
                { "to", 0f }, 
                { "time", 1f},
                { "onupdate", (Action<System.Object>)(obj =>
                {
                    var t = (float) obj;
                    render.material.SetColor("_TintColor", new Color(t, t, t,t));
                })}
            });
        
    }

	void OnClickRward()
    {
        // Spent points ignore clicks until Active revives them.
        if (isNullPoint)
        {
            return;
        }
        
        Debug.Log("OnClickRward");
        GameManager.instance.exploreController.OnClickRewardPoint( this);
    }

    public Vector3 MovePos(Vector3 v3)
    {
        // Gives the spot half a unit toward the side the walker comes from and 1.5 units lower.
        // For a point at (4, 3): a walker with x = 6 gets (4.5, 1.5, 0), and one with x = 2 gets
        // (3.5, 1.5, 0).
        float offsetX = v3.x > transform.localPosition.x ? -0.5f : 0.5f;
        return transform.localPosition - new Vector3(offsetX, 1.5f, 0);
    }

    public void RewardOver()
    {
        effect.Stop();
        isNullPoint = true;
    }

    public void Clear()
    {
        // Unity destroys the object at the end of the frame, so unregistering afterwards still
        // runs.
        GameObject.DestroyObject(this.gameObject);
        EventManager.instance.RemoveEventListener(EventEnum.ClickExploreReward, this);
    }
    
}
