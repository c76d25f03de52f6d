/*
 * Floats an item icon above a desk whose output is ready and sends clicks on it to a callback.
 * SetDesk must run first: it loads the ItemWidget, wires its click and records the desk. Show
 * chains iTween animations (fade and grow in, a half turn, a short drop, then an endless bob).
 * While enabled, Update re-places the icon over the desk each frame using the offset those
 * animations write. MoveUp and MoveUpOnHomePageView disable the component before their exit
 * animations.
 */
using System.Collections;
using UnityEngine;

public class DeskRipeItemController : MonoBehaviour ,IAlphaChange
{
    [HideInInspector]
    public ItemWidget itemWidget;

    private GameObject targetObj;
    private UIWidget _widget;
    private Desk desk;
    private System.Action action;
    private bool isFloat;
    /// <summary>
    /// Show sets this to true, and only the completion of TransAngles clears it, so clicks made
    /// during the entrance animation are ignored.
    /// </summary>
    private bool isLock = true;

    /// <summary>
    /// This is the offset above the desk that SetPosition passes to FollowGameObject.Follow each
    /// frame. The tween callbacks keep rewriting it.
    /// </summary>
    Vector3 offect = new Vector3(0, 2.5f, 0);
    UIWidget widget
    {
        get
        {
            // On first access, this fetches the widget from itemWidget, scales it to 0.7 and moves
            // it and all child sprites to depth -200. It needs itemWidget, so it cannot be used
            // before SetDesk.
            if (_widget == null)
            {
                _widget = itemWidget.GetComponent<UIWidget>();
                _widget.transform.localScale = Vector3.one * 0.7f;

                UISprite[] allSprites = _widget.GetComponentsInChildren<UISprite>();
                foreach(var sprite in allSprites)
                    sprite.depth = -200;

                _widget.depth = -200;
            }
            return _widget;
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Clear()
    {
        UnityEngine.Object.Destroy(itemWidget.gameObject);
        itemWidget = null;
    }


    public void SetDesk(Desk desk,System.Action action)
    {
        this.desk = desk;
        this.action = action;

        // Each call loads a new widget instance, and Clear destroys it.
        itemWidget = ResourcesManager.LoadGameWidget<ItemWidget>(MainUI.instance.ripeItemWidget);
        itemWidget.OnClickWiget = OnClickWidget;
        itemWidget.SetExploreMode();


        targetObj = desk.gameObject;
        widget.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

        // The widget starts hidden and with Update switched off until Show is called.
        HideRipeItemWidget();
    }

    void OnClickWidget()
    {
        // Clicks do nothing during the entrance, when the desk is not waiting to be collected, or
        // while the home page or the camera is locked.
        if (isLock || !desk.isWaitGain || GameManager.isLockHomePage || CameraController.isLock)
            return;

        action();
    }
    

    public void Show()
    {
        isLock = true;

        this.enabled = true;
        itemWidget.gameObject.SetActive(true);
        itemWidget.SetData(desk.deskAimItem, true, false);
        itemWidget.SetExploreMode();


        // The offset starts at zero, and the onupdate below then sets it to 1.7 * value + 0.8. So
        // it rises from 0.8 to 2.5, and value 0.5 gives 1.65.
        offect = Vector3.zero;
        SetPosition();

        widget.alpha = 0;

        // This clears any tween still running on the widget, such as the endless bob from an
        // earlier Show, before the new one starts.
        iTween.Stop(widget.gameObject);

        iTween.ValueTo(widget.gameObject, new Hashtable
            {
                {"from",0},
                {"to",1},
                {"time",0.4f},
                {"ignoretimescale",false},
                {"onupdate",new System.Action<System.Object>((com) =>
                {
                        float value = (float)com;
                        widget.alpha = value;
                        offect = new Vector3(0,1.7f*value + 0.8f,0);
                        widget.gameObject.transform.localScale = new Vector3(0.7f,0.7f,0.7f)*value;
                    })
                },
                {"oncomplete",new System.Action<System.Object>((com) =>
                    {
                        TransAngles();
                    })
                },
                {"easetype",iTween.EaseType.easeInOutSine}
            });
    }
 
    void TransAngles()
    {
        iTween.ValueTo(widget.gameObject, new Hashtable
            {
                {"from",0},
                {"to",1},
                {"time",0.7f},
                {"ignoretimescale",false},
                {"onupdate",new System.Action<System.Object>((com) =>
                    {
                       float value = (float)com;
                       // The widget spins about Y from 0 to 180 degrees over 0.7.
                       widget.transform.localEulerAngles = new Vector3(0,value*180,0);

                    })
                },
                {"oncomplete",new System.Action<System.Object>((com) =>
                    {
                       ContinuedFloat();
                       isLock = false;
                    })
                },
                {"easetype",iTween.EaseType.easeInOutSine}
            });
    }

    void ContinuedFloat()
    {
        iTween.ValueTo(widget.gameObject, new Hashtable
            {
                {"from",0},
                {"to",0.7f},
                {"time",0.7f},
                {"ignoretimescale",false},
                {"onupdate",new System.Action<System.Object>((com) =>
                    {
                       float value = (float)com;
                       // The offset drops from 2.5 to 1.8 over 0.7.
                       offect = new Vector3(0,2.5f - value,0);
                    })
                },
                {"oncomplete",new System.Action<System.Object>((com) =>
                    {
                        ContinuedFloat2();
                    })
                },
                {"easetype",iTween.EaseType.easeInOutSine}
            });
    }

    void ContinuedFloat2()
    {
        iTween.ValueTo(widget.gameObject, new Hashtable
            {
                {"from",0},
                {"to",1},
                {"time",1},
                {"ignoretimescale",false},
                {"onupdate",new System.Action<System.Object>((com) =>
                    {
                       float value = (float)com;
                       // isFloat flips on each completion, so the offset moves 2 to 3 and then 3
                       // to 2, repeating until iTween.Stop is called on the widget.
                       if(isFloat)
                           value = 1 - value;
                    
                       offect = new Vector3(0,2+value,0);
                    })
                },
                {"oncomplete",new System.Action<System.Object>((com) =>
                    {
                       isFloat = !isFloat;
                       ContinuedFloat2();
                    })
                },
                {"easetype",iTween.EaseType.easeInOutSine}
            });
    }

    public void ChangeAlpha(float alpha)
    {
        // Values outside 0–1 are ignored. Scale is max(0.7, 1 - alpha), so alpha 0.1 gives 0.9,
        // while 0.5 or more gives 0.7.
        if(alpha >1 || alpha <0)
            return;

        widget.alpha = alpha;
        widget.transform.localScale = Vector3.one * Mathf.Max(0.7f, 1 - alpha);
    }


	public void HideRipeItemWidget(bool enable = false)
	{

        // This flag also switches Update, so a hidden widget stops following the desk.
        this.enabled = enable;
        itemWidget.gameObject.SetActive(enable);
	}


	public void MoveUp()
	{
        // isPass stays true until this animation's completion sets it back to false.
        CameraController.instance.isPass = true;

        AudioManager.PlaySFX(SoundID.UI_collect_consumables_2);

        // Update stops here, so SetPosition no longer resets the scale that this animation grows.
        this.enabled = false;
        iTween.Stop(widget.gameObject);

        iTween.ValueTo(widget.gameObject, new Hashtable
            {
                {"from",0},
                {"to",1},
                {"time",1},
                {"ignoretimescale",false},
                {"onupdate",new System.Action<System.Object>((com) =>
                    {
                       float value = (float)com;
                       // Scale grows from 0.7 to 1.7 while alpha falls from 1 to 0 over 1.
                       widget.gameObject.transform.localScale = new Vector3(0.7f + value,0.7f+value,0.7f+value);
                       widget.alpha = 1 - value;
                    })
                },
                {"oncomplete",new System.Action<System.Object>((com) =>
                    {
                        CameraController.instance.isPass = false;
                    })
                },
                {"easetype",iTween.EaseType.easeOutQuart}
            });
    }

    public void MoveUpOnHomePageView()
    {
        HomePageView home = UIController.instance.GetUI<HomePageView>();
        // When the home view is not showing, nothing happens and the widget keeps following the
        // desk.
        if (home != null && home.isShowing)
        {
            // Update stops here, so SetPosition no longer pulls the widget back over the desk.
            this.enabled = false;
            iTween.Stop(widget.gameObject);

            iTween.ValueTo(widget.gameObject, new Hashtable
            {
                {"from",0},
                {"to",1},
                {"time",1},
                {"ignoretimescale",false},
                {"onupdate",new System.Action<System.Object>((com) =>
                    {
                       float value = (float)com;
                       // The widget rises by 0.5 from the home view's DownPoint as it fades in,
                       // and then hides.
                       widget.transform.position = home.DownPoint.transform.position + new Vector3(0,value/2,0);
                       widget.alpha = value;
                    })
                },
                {"oncomplete",new System.Action<System.Object>((com) =>
                    {
                        HideRipeItemWidget();
                    })
                },
                {"easetype",iTween.EaseType.easeInOutSine}
            });
        }
    }

    void SetPosition()
    {
		// Before SetDesk there is no target, so this does nothing. Otherwise it also forces the
		// scale back to 0.7 every frame.
		if(targetObj == null)
			return;

		FollowGameObject.Follow(targetObj, itemWidget.gameObject,offect);
        widget.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

    }

	void Update()
	{
		SetPosition();
	}
}
