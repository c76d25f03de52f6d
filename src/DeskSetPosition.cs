/*
 * Lets the player place a desk by tapping map points, with camera click handling locked for as
 * long as this component exists. After each touch ends, Update casts a ray from the touch
 * position, and a hit on a usable map point moves the desk there and passes that point to
 * ChooseMapPoint. OverCreate then commits the desk to the chosen point and removes only this
 * component, while CancelCreate destroys the whole desk object. Both calls unlock camera movement.
 */
using System;
using UnityEngine;

public class DeskSetPosition : MonoBehaviour
{
    private Desk _desk;

    /// <summary>
    /// The Desk component on the same object is looked up on first access and cached after that.
    /// </summary>
    private Desk desk
    {
        get
        {
            if (this._desk == null)
            {
                this._desk = gameObject.GetComponent<Desk>();
            }
            return this._desk;
        }
    }

    private MapPoint choosePoint;

    void Awake()
    {
        CameraController.isLockClick = true;
    }

    void OnDestroy()
    {
        CameraController.isLockClick = false;
    }

    void Update()
    {
        if (GameInput.isEndTouch)
        {
            MapPoint point = GetPoint();
            if (point != null && point.CanUse(GameManager.instance.chooseCha))
            {
                gameObject.transform.position = point.transform.position;
                ChooseMapPoint(point);
            }
        }
    }

    private MapPoint GetPoint()
    {
        Vector3 position = Vector3.zero;
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                position = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
            }
        }

        position = GameInput.touchPosition;
        // A zero vector from GameInput means there was no touch, so no point is returned.
        if (position == Vector3.zero)
        {
            return null;
        }

        Ray ray = CameraManager.instance.gameCamera.ScreenPointToRay(position);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            // A hit only counts as a map point when the hit object's name starts with "MP_Point".
            if (hit.transform != null && hit.transform.name.StartsWith("MP_Point"))
            {
                return hit.transform.GetComponent<MapPoint>();
            }
        }
        return null;
    }

    public void OverCreate()
    {
        // Without a chosen point nothing is committed, and the component stays so the player can
        // keep choosing.
        if (choosePoint == null || this.gameObject == null)
        {
            return;
        }

        choosePoint.SetDesk(desk);

        // The desk's global id comes from its GameObject instance id, so it is unique among the
        // loaded objects.
        desk.globalId = gameObject.GetInstanceID();
        desk.SetMapPoint(choosePoint);
        gameObject.layer = LayerMask.NameToLayer("Default");

        CollisionModeManager.instance.CreateSceneDesk(desk);

        CameraMove.isLockCameraMove = false;
        desk.ruins.ShowRuins();
        // Destroying only the component leaves the placed desk in the scene, whereas CancelCreate
        // below also removes the desk object.
        Destroy(this);
    }

    public void CancelCreate()
    {
        CameraMove.isLockCameraMove = false;
        Destroy(gameObject);
        Destroy(this);
    }

    /// <summary>
    /// Records the point and mirrors the desk on X when the point lists this desk's id in
    /// mustRotateDeskID. It then plays feedback and walks the chosen character to the desk's
    /// working position.
    /// </summary>
    public void ChooseMapPoint(MapPoint point)
    {
        choosePoint = point;
        Common.TweenScaleChange(gameObject);
        if (point.mustRotateDeskID.Contains(desk.deskId))
        {
            desk.gameObject.transform.localScale = new UnityEngine.Vector3(-1, 1, 1);
        }
        else
        {
            desk.gameObject.transform.localScale = Vector3.one;
        }
        AudioManager.PlaySFX(SoundID.UI_station_a);
        desk.selectPlaceEffect.Play();
        // The arrival callback reads chooseCha again because the selection may have been cleared
        // during the walk.
        GameManager.instance.chooseCha.fairyActionController.MoveToTarget(desk.cratePosition(GameManager.instance.chooseCha.fairyActionController.transform.position).position, () => { if (GameManager.instance.chooseCha != null) { GameManager.instance.chooseCha.fairyActionController.StartIdle(); } });

        //碰撞到已有停留的仙灵则开始乱移动
        foreach (Character c in GameManager.instance.user.chas)
        {
            if (c == GameManager.instance.chooseCha)
            {
                continue;
            }
            // Other characters closer than 2 units are sent wandering so they do not overlap the
            // new desk.
            if (Vector3.Distance(c.fairyActionController.transform.position, point.transform.position) < 2)
            {
                c.actionController.RandomWlak();
            }
        }
    }
}
