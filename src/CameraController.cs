/*
 * Drives the in-game camera each frame from touch and scroll input: taps are raycast into scene
 * objects, drags pan, scrolling steps a zoom distance, and long presses fire a separate raycast.
 * Pan lives in movePos (committed) plus movePosOver (the current drag), both kept inside a
 * rectangle that widens as zoom grows; the sum is scaled down and eased into localPosition. Zoom
 * also sets roof transparency in bands and the ambient channel volume. Static locks and
 * GameManager flags gate input, and LookPos or DeathCamera take over for a while by changing the
 * easing rates and locking the home page.
 */
using System;
using UnityEngine;

/// <summary>
/// 主界面相机逻辑
/// </summary>
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Set by CameraManager.Init from the in-game camera object; LookPos also reaches itself
    /// through it.
    /// </summary>
    public static CameraController instance = null;

    #region 与触发Cell切换相关全局变量
    /// <summary>
    /// 控制切换Cell顺序，防止相机逻辑和Cell开关产生遮挡问题
    /// </summary>
    private static bool _isLock = false;
    /// <summary>
    /// 锁住更新监听
    /// </summary>
    /// <value><c>true</c> if is lock; otherwise, <c>false</c>.</value>
    public static bool isLock
    {
        get
        {
            return _isLock;
        }
        set
        {
            // When true, LateUpdate returns before any input, zoom or easing step, so the camera
            // stays where it is.
            _isLock = value;
        }
    }
    #endregion
    /// <summary>
    /// 锁住相机的用户移动
    /// </summary>
    static bool _isLockCameraMovek = false;
    /// <summary>
    /// Blocks drag panning and the capture of a new drag start in LateUpdate, but not taps, zoom or
    /// easing; every assignment is logged.
    /// </summary>
    public static bool isLockCameraMove
    {
        get
        {
            return _isLockCameraMovek;
        }
        set
        {
            _isLockCameraMovek = value;
            UnityEngine.Debug.Log("Set  _isLockCameraMovek " + _isLockCameraMovek);
        }
    }
    /// <summary>
    /// 锁住相机的用户点击
    /// </summary>
    public static bool isLockClick=false;

    
	private bool _isMove;


    /// <summary>
    /// 相机触发Cell锁
    /// </summary>
    private bool isopenBlur = false;


    [HideInInspector]
    /// <summary>
    /// 判断长按间隔时间
    /// </summary>
    public float LongPressTime = 1f;
    [HideInInspector]
    /// <summary>
    /// 判断移动的最小像素
    /// </summary>
    public float MinMoveDistance = 20;
    
    /// <summary>
    /// Eased zoom actually applied to the camera; it follows currentDistance at distanceMoveTime
    /// and becomes the local z after multiplying by transform.forward.z.
    /// </summary>
    [HideInInspector]
    public float distance;


    Vector2 oldPosition1;
    Vector2 oldPosition2;


    /// <summary>
    /// Touch position where the current drag began, with z forced to 0.
    /// </summary>
    Vector3 movePosFrist;
    /// <summary>
    /// Offset of the drag in progress, already negated and limited by spaceX/spaceY; it is added
    /// into movePos and zeroed when the touch ends.
    /// </summary>
    public Vector3 movePosOver;
    /// <summary>
    /// Committed pan offset in the same units as the maxMove bounds; CheckCameraPosition can
    /// overwrite it with a bound.
    /// </summary>
    public Vector3 movePos;


    /// <summary>
    /// Pan limits at the nearest and farthest zoom; the maxMove properties interpolate between them
    /// by distanceRatio and the min ones are their negatives, giving a rectangle centred on zero.
    /// </summary>
    Vector3 minDistanceMovePos;
    Vector3 maxDistanceMovePos;
    public float maxMoveX
    {
        get
        {
            // With the default limits -100 and 100 and currentDistance 0, distanceRatio is 0.5, so
            // with x limits 0 and 1000 the camera may pan to plus or minus 500.
            return minDistanceMovePos.x + distanceRatio * (maxDistanceMovePos.x - minDistanceMovePos.x);
        }
    }
    public float minMoveX
    {
        get
        {
            return -maxMoveX;
        }
    }
    public float maxMoveY
    {
        get
        {
            return minDistanceMovePos.y + distanceRatio * (maxDistanceMovePos.y - minDistanceMovePos.y);
        }
    }
    public float minMoveY
    {
        get
        {
            return -maxMoveY;
        }
    }

    /// <summary>
    /// Zoom range that currentDistance is clamped to each frame and that distanceRatio normalises
    /// against; distanceChange is the fixed step added per scrolling frame.
    /// </summary>
    public float distanceMax = 100;
    public float distanceMin = -100;
    public float distanceChange = 2f;

    /// <summary>
    /// 相机移动状态
    /// </summary>
    public bool isMove
    {
        get
        {
            return _isMove;
        }
        set
        {
            _isMove = value;
        }
    }

    /// <summary>
    /// Lets a long press set LongPressRay only once; it is re-armed when a touch ends during a long
    /// press.
    /// </summary>
    private bool isCheck = true;
    /// <summary>
    /// Starts far off screen so that a touch end with no recorded begin is never within the
    /// 15-pixel tap distance.
    /// </summary>
    private Vector3 lastTouchPosition = new Vector3(-30000, -30000, -30000);
    private bool isDown;
    private bool setCameraParentPos;
    /// <summary>
    /// Counts FixedUpdate steps while a touch is held, compared against LongPressTime * 50.
    /// </summary>
    private int TimerCount = 0;
    private bool isStartTimer;
    [HideInInspector]public bool isLongPress = false;
    public Renderer[] roofRenderers;
    private bool LongPressRay;
    private float currentX;
    private float currentY;


    /// <summary>
    /// 0 at distanceMin and 1 at distanceMax; for example -100 to 100 with currentDistance 50 gives
    /// 0.75.
    /// </summary>
    private float distanceRatio { get { return (currentDistance - distanceMin) / (distanceMax - distanceMin); } }

	private void Start()
    {
		Init ();
	}
    public float currentDistance = 0;
    public bool isShowDayEffect = false;
    public bool isPass = false;

    /// <summary>
    /// Sets pan limits from the screen ratio and places the camera's parent at a fixed offset, with
    /// separate values for devices Common.isMIMix reports.
    /// </summary>
    public void Init()
    {
        ChangeRoofAlpha(distance);
        //相机初始位置
		float narrowScreenFactor = (int)(((Common.isMIMix() ? 2f : 1.77f) - ChangeScal.ScreenRatio()) *100  )/100f/0.43f;
        minDistanceMovePos = new Vector3(400 * narrowScreenFactor, 0, 0);
        maxDistanceMovePos = new Vector3(1000 + 200 * narrowScreenFactor,  550, 0);
	if (Common.isMIMix()) {
            base.transform.parent.localPosition = new Vector3(2f, 32f, -60f);
        } else {
            base.transform.parent.localPosition = new Vector3(2.3f, 36f, -64.5f);
        }
		
    }


    /// <summary>
    /// Last distance ChangeRoofAlpha handled; an equal value skips the recalculation.
    /// </summary>
    private float lastDistance = 0;
    //长按计时
    void FixedUpdate()
    {
        // A touch released before the threshold just resets the count; the check below ends the
        // timer and flags a long press once TimerCount passes LongPressTime * 50, which at the
        // default 1 means 51 steps.
        if (!isStartTimer)
        {
            if (TimerCount > LongPressTime * 50f)
            {
                isLongPress = true;
            }
            TimerCount = 0;
        }
        else
        {
            TimerCount++;
        }
        if (TimerCount > LongPressTime * 50f)
        {
            isLongPress = true;
            isStartTimer = false;
            TimerCount = 0;
        }
    }

    void LateUpdate()
    {
        if (isShowDayEffect || isopenBlur || isLock || !GameManager.isEnterGame)
        {
            // A touch that a lock cuts off (a button that opens a dialog) is not counted on as a long press.
            isStartTimer = false;
            return;
        }
		// A long press becomes one raycast request; isCheck stops it firing again every frame
		// until the touch ends.
		if (isLongPress && isCheck)
        {
            LongPressRay = true;
            isCheck = false;
        }
        if (isLongPress && GameInput.isEndTouch)
        {
            LongPressRay = false;
            isCheck = true;
        }
        bool GameInputScreenClick = false;
        Vector3 posScreen = new Vector3(0, 0, 0);
        // A touch that ends within 15 pixels of where it began counts as a tap; moved or
        // stationary touches only record the position used by the long-press raycast.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)//当触摸开始  
            {
                lastTouchPosition = Input.GetTouch(0).position;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)//当触摸结束  
            {
                posScreen= Input.GetTouch(0).position;
                if (Vector3.Distance(posScreen, lastTouchPosition) < 15)
                {
                    GameInputScreenClick = true;
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)//当触摸移动  
            {
                posScreen = Input.GetTouch(0).position;
            }
        }

        // A tap fires only when clicks are unlocked and no long press is active, while a pending
        // long-press raycast fires regardless of isLockClick.
        if ((!isLockClick && GameInputScreenClick  && !isLongPress ) || LongPressRay)
        {
            if (!GameManager.isLockHomePage)
            {
                if (LongPressRay)
                {
                    LongPressRay = false;
                    if (!HomePageView.isFeedState)
                        Common.RaycastClick(posScreen, null);
                }
                else
                {
                    // isPass set to true swallows exactly one tap instead of raycasting; Search
                    // clears it when a NO_ object is hit.
                    if (isPass == true)
                    {
                        isPass = false;
                    }
                    else
                    {
                        Common.RaycastClick(posScreen, Search);
                     }
                }
            }
        }
        if (!GameManager.isGuideState && !GameManager.isLockHomePage)
        {
			// Each frame with scroll moves currentDistance by a fixed distanceChange in the scroll
			// direction, so scroll speed does not matter; the clamp below keeps it in range even
			// after SetOwnSistance.
			if (GameInput.isScroll) {				
			float scrollDistance = GameInput.scrollDistance;				
				if (scrollDistance != 0) {					
					currentDistance += scrollDistance > 0 ? distanceChange : distanceChange * -1;				
				}
			} 
        }
        currentDistance = Mathf.Clamp(currentDistance, distanceMin, distanceMax);

        #region 环境音控制
        // Ambient volume rises linearly with zoom to about 0.67 at distanceMax because of the
        // division by 1.5, never below 0.05; for -100 to 100 at 0 it is 0.5 / 1.5, about 0.33. A
        // wild event mutes it.
        if (GameManager.instance.isRun)
        {
            if (GameManager.instance.isWildEvent)
            {
                AudioManager.instance.SetChannelVolume(AudioManager.ChannelID.ENV, 0);
            }
            else
            {
                AudioManager.instance.SetChannelVolume(AudioManager.ChannelID.ENV
                , Mathf.Max((currentDistance - distanceMin) / 1.5f / (distanceMax - distanceMin), 0.05f));
            }
            
        }
        #endregion
        // Zero is skipped here, so ResetCameraToZero sets the roof directly for that case.
        if (currentDistance != 0)
        {
            ChangeRoofAlpha(currentDistance);            
        }

        #region 相机镜头偏移
        if (!GameManager.isGuideState && !GameManager.isLockHomePage && !isLockCameraMove)
        {
            // On release the drag offset is folded into movePos before a new start can overwrite
            // movePosFrist, so a release and press in one frame keep the earlier drag.
            if (GameInput.isEndTouch)
            {
                isDown = false;
                movePos += movePosOver;
                movePosOver = Vector3.zero;
            }
            if (GameInput.isStartTouch)
            {
                movePosFrist = GameInput.touchPosition;
                isDown = true;
                isMove = false;
                movePosFrist.z = 0;
            }
        }
        // Touch start and end drive the long-press timer even when panning is locked.
        if (GameInput.isEndTouch)
        {
            isStartTimer = false;
            isLongPress = false;
        }
        if (GameInput.isStartTouch)
        {
            isStartTimer = true;
        }
        // The offset is remeasured from the start point every frame, not accumulated; moves
        // shorter than MinMoveDistance count as zero, the sign flip moves the camera opposite to
        // the finger, and spaceX/spaceY cap it so movePos plus offset stays inside the bounds.
        if (isDown && !isLockCameraMove && !GameManager.isLockHomePage)
        {
            movePosOver = GameInput.touchPosition - movePosFrist;
            var dragDistance = Vector3.Distance(GameInput.touchPosition, movePosFrist);
            if (Mathf.Abs(dragDistance) < MinMoveDistance)
            {
                movePosOver = Vector3.zero;
            }
            movePosOver.z = 0;
            movePosOver.y *= -1;
            movePosOver.x *= -1;
            movePosOver.x = spaceX(movePosOver.x);
            movePosOver.y = spaceY(movePosOver.y);
        }
        #endregion
        // Only the committed part needs clamping, since the drag part was limited already;
        // dividing by 70 turns pan units into local position units, so 700 becomes 10.
        Vector3 newMovePos = CheckCameraPosition(movePos) + movePosOver;

        newMovePos /= 70;


        // Frame-rate-scaled easing: each frame closes a Time.deltaTime * rate share of the gap,
        // about a sixth at rate 10 and 60 frames per second.
        distance = Mathf.Lerp(distance, currentDistance, Time.deltaTime * distanceMoveTime);

        currentX = Mathf.Lerp(currentX, newMovePos.x, Time.deltaTime * movePosTime);
        currentY = Mathf.Lerp(currentY, newMovePos.y, Time.deltaTime * movePosTime);


        Vector3 currentPos = new Vector3(currentX, currentY, distance * transform.forward.z);


        // isMove turns true on any position change and is reset only when a new touch starts.
        if (transform.localPosition != currentPos)
        {
            if (!isMove)
                isMove = true;
            transform.localPosition = currentPos;

        }
    }

    public void SetDistanceTime(float f)
    {
        distanceMoveTime = f;
    }

    public void SetMovePosTime(float f)
    {
        movePosTime = f;
    }

    /// <summary>
    /// Restores the easing rates changed by LookPos and DeathCamera; 10 and 20 match the field
    /// defaults.
    /// </summary>
    public void ResetDistanceMoveAndMovePosTime()
    {
        distanceMoveTime = 10;
        movePosTime = 20;
    }
    /// <summary>
    ///  设置距离
    /// </summary>
    /// <param name="dis"></param>
    public void SetOwnSistance(float dis)
    {
        // Sets the zoom target only; LateUpdate clamps it and eases distance toward it.
        currentDistance = dis;
    }

    public void SetMovePos(Vector3 v3)
    {

        // Replaces the drag offset only; it is added into movePos at the next touch end, and an
        // active drag overwrites it every frame.
        movePosOver = v3;
    }

    public void LookPos(Vector3 v3)
    {
        // Maps a world point into pan units, x / 17.5 * 1000 and z / 15.5 * 300, so x 17.5 becomes
        // 1000 before clamping.
        float x = v3.x / 17.5f * 1000;
        float y = v3.z / 15.5f * 300;
        // Read before SetOwnSistance changes it, so a call already at zoom 45 whose clamped target
        // equals movePos returns without restarting anything.
        bool isAtLookDistance = currentDistance == 45;
        SetOwnSistance(45);
        var resultPos = CheckCameraPosition(new Vector3(x, y, 0));
        if (isAtLookDistance)
        {
            if (isLookingPos)
            {
                if (resultPos == movePos) {
                    return;
                }
            }
            else
            {
                if (resultPos == movePos) {
                    return;
                }
            }
        }
        // Cancels a pending restore from an earlier call so the 0.5 second window starts fresh;
        // until it fires the home page is locked and zoom and pan ease at rate 8.
        Timer.Stop(this.gameObject, "LookPos");
        GameManager.isLockHomePage = true;
        instance.SetDistanceTime(8f);
        instance.SetMovePosTime(8f);
        movePos = resultPos;
        movePosOver = Vector3.zero;
        isLookingPos = true;
        // The restore drops any drag captured during the lock and reasserts the target before
        // unlocking input.
        Timer.RunTimer(this.gameObject, () =>{
            ResetDistanceMoveAndMovePosTime();
            movePos = resultPos;
            movePosOver = Vector3.zero;
            isDown = false;
            GameManager.isLockHomePage = false;
            isLookingPos = false;
        }, 0.5f, null, "LookPos");
    }

    bool isLookingPos = false;

    /// <summary>
    /// Snaps camera, pan, zoom and easing state to zero with no easing; lastDistance 0 and
    /// lastAlpha 1 match the opaque roof set here, since ChangeRoofAlpha ignores a repeated
    /// distance and LateUpdate skips distance 0.
    /// </summary>
    public void ResetCameraToZero(){
        SetMovePos(Vector3.zero);
        movePos = Vector3.zero;
        SetOwnSistance(0f);
        SetRoofAlpha(1f);
        lastDistance = 0f;
        currentDistance = 0f;
        currentX = 0f;
        currentY = 0f;
        distance = 0f;
        movePosOver = Vector3.zero;
        movePosFrist = Vector3.zero;
        transform.localPosition = Vector3.zero;
        isDown = false;
        lastAlpha = 1f;
    }

    /// <summary>
    /// Unlocks LateUpdate but locks home page input, eases zoom back to 0 at rate 5 and fades the
    /// roof from lastAlpha to opaque over 0.2 seconds through SetAlpha.
    /// </summary>
    public void DeathCamera()
    {
        isLock = false;
        GameManager.isLockHomePage = true;
        SetDistanceTime(5);
        SetMovePosTime(5);
        SetOwnSistance(0f);
        TweenCenter.ValueTo(this.gameObject,lastAlpha, 1f, 0.2f,0f, (object f) => {
            SetAlpha((float)f);
        }, (object f) => {
           
        });
    }

    /// <summary>
    /// Clamps a pan offset to the current bounds; when an axis is out of range it also writes that
    /// bound into movePos, so the committed pan shrinks with the bounds as the camera zooms in. z
    /// passes through unchanged.
    /// </summary>
    Vector3 CheckCameraPosition(Vector3 newPos)
    {
        Vector3 resultPos = Vector3.zero;   		
        if (newPos.x > maxMoveX)
        {
            resultPos.x = movePos.x = maxMoveX;
        }
        else if (newPos.x < minMoveX)
        {
            resultPos.x = movePos.x = minMoveX;
        }
        else
        {
            resultPos.x = newPos.x;
        }

        if (newPos.y > maxMoveY)
        {
            resultPos.y = movePos.y = maxMoveY;
        }
        else if (newPos.y < minMoveY)
        {
            resultPos.y = movePos.y = minMoveY;
        }
        else
        {
            resultPos.y = newPos.y;
        }

        resultPos.z = newPos.z;
        return resultPos;
    }





    /// <summary>
    /// Limits a drag delta so movePos.x plus it stays in range: with maxMoveX 500 and movePos.x
    /// 450, a delta of 100 returns 50.
    /// </summary>
    float spaceX(float value)
    {
        if ((value + movePos.x) > maxMoveX)
        {
            return maxMoveX - movePos.x;
        }
        else if ((value + movePos.x) < minMoveX)
        {
            return minMoveX - movePos.x;
        }
        else
        {
            return value;
        }
    }




    /// <summary>
    /// The same limit on the y axis against maxMoveY and minMoveY.
    /// </summary>
    float spaceY(float value)
    {
        if ((value + movePos.y) > maxMoveY)
        {
            return maxMoveY - movePos.y;
        }
        else if ((value + movePos.y) < minMoveY)
        {
            return minMoveY - movePos.y;
        }
        else
        {
            return value;
        }
    }


    private float distanceMoveTime = 10f;

    private float movePosTime = 20;

    /// <summary>
    /// Change in the distance between two touch points from the old pair to the new; positive means
    /// the fingers spread apart.
    /// </summary>
    float Enlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    {
        float oldDistance = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
        float newDistance = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
        return newDistance - oldDistance;
    }






    /// <summary>
    /// Roof alpha last applied by ChangeRoofAlpha; DeathCamera fades from it.
    /// </summary>
    [HideInInspector]
    public float lastAlpha = 1;


    // 切换相机Alpha
    public void ChangeRoofAlpha(float currentDistance)
    {
        // Bands: at most 19 is opaque, from 20 half, from 22 a quarter, from 24 an eighth, from 26
        // hidden, so 23 gives 0.25; repeated distances and unchanged alphas return early so
        // materials are not rewritten every frame.
        if (lastDistance == currentDistance)
        {
            return;
        }
        float alpha = 0;
        lastDistance = currentDistance;
        #region MyRegion
        if (lastDistance <= 19)
        {
            alpha = 1;   
        }
        else if (lastDistance >= 26)
        {
            alpha = 0;
        }
		else if (lastDistance >= 24)
		{
			alpha = 0.125f;
		}
		else if (lastDistance >= 22)
		{
			alpha = 0.25f;
		}
		else if (lastDistance >= 20)
		{
			alpha = 0.5f;
		}
        #endregion

        if (lastAlpha == alpha)
        {
            return;
        }
        lastAlpha = alpha;
        SetAlpha(alpha);
    }

    /// <summary>
    /// Applies the roof alpha and passes its complement to GameManager.RefreshAplha, so a hidden
    /// roof sends 1.
    /// </summary>
    void SetAlpha(float alpha)
    {
        SetRoofAlpha(alpha);
        GameManager.instance.RefreshAplha(1 - alpha);
    }

    /// <summary>
    /// 设置相机透明类
    /// </summary>
    /// <param name="alpha"></param>
    public void SetRoofAlpha(float alpha)
    {
        foreach (var renderer in roofRenderers)
        {
            if (renderer == null) continue;
            // Alpha 0 or less deactivates the roof object instead of drawing it fully transparent;
            // any higher alpha reactivates it.
            if (alpha <= 0)
            {
                renderer.gameObject.SetActive(false);
            }
            else
            {
                if (!renderer.gameObject.activeSelf)
                    renderer.gameObject.SetActive(true);
            }
            // Writing sharedMaterials changes the material assets themselves, so every renderer
            // using them changes too.
            foreach (var material in renderer.sharedMaterials)
            {
                material.color = new Color(material.color.r,material.color.g,material.color.b,alpha);
            }
        }
    }

    /// <summary>
    /// 射线打击返回对象
    /// </summary>
    /// <param name="hit"></param>
    public void Search(RaycastHit hit)
    {
        // Dispatches by name prefix in order, first match winning: NO_ characters outside the
        // guide, SO_ objects, MP_Point map points, the outing panel, AM_ animals and SF_
        // functions.
        GameObject obj = hit.transform.gameObject;
        Vector3 hitPoint = hit.point;        
        string name = obj.name;		
        if(name.StartsWith("NO_") && !GameManager.isGuideState)
        {
            EventManager.instance.OnEvent(EventEnum.ClickSceneCha, obj);
            isPass = false;
        }else if(name.StartsWith("SO_")) {
            EventManager.instance.OnEvent(EventEnum.ClickSceneObj, obj);
        }else if(name.StartsWith("MP_Point")) {
            EventManager.instance.OnEvent(EventEnum.ChooseMapPoint, obj);
        }
        else if(name.StartsWith("Explore_OutPanel")){
            UIController.instance.GetUI<HomePageView>().OnClick_Btn_GoOut();
        } else if (name.StartsWith("AM_")){
            EventManager.instance.OnEvent(EventEnum.ClickAnimal, obj);
        } else if (name.StartsWith("SF_")) {
            EventManager.instance.OnEvent(EventEnum.ClickSceneFun, obj);
        } else if (!HomePageView.isFeedState && name != "SO_506" && name != "SO_507" && name != "SO_508" && !GameManager.isGuideState && UIController.instance.GetUI<HomePageView>().deskInventoryWidget.IsShowing)
        {
            // Any other hit while the desk inventory shows ends feeding, with a close sound unless
            // the current desk is 508.
            HomePageView homePageView = UIController.instance.GetUI<HomePageView>();
            if (homePageView.deskInventoryWidget.currentDesk != null)
            {
                if (homePageView.deskInventoryWidget.currentDesk.deskId != 508)
                {
                    AudioManager.PlaySFX(SoundID.UI_slip_close,0);
                }
                homePageView.EndFeed();
            }
        }
        else if(obj.name.StartsWith("days30_grid") && GameManager.instance.chooseCha != null && UIController.instance.currentView is  HomePageView && !GameManager.isGuideState)
		{
			// Ground tap: a chosen character with no job walks to the hit point, a marker plays
			// there, and the completion callback restores its idle animation.
			Character character = GameManager.instance.chooseCha;
			if (!character.hasJob)
            {
                SceneEffectMangager.instance.PlayMoveAimEffect(hit.point);
                character.actionController.MoveToTarget(hitPoint, () =>
                {
                    //没有实际意义，只是为了恢复待机动画
                    character.fairyActionController.StartIdle();
                } 
                ,
                true, BaseActionController.ActionType.moving
                );
            }
		}
    }
}
