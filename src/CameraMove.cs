/*
 * Pans and zooms a camera straight from raw touches: one finger drags, two moving fingers pinch
 * the zoom distance, and roof materials fade linearly with that distance. It has its own static
 * locks and bounds and sets localPosition with no easing, using the same movePos plus movePosOver
 * scheme, clamping and division by 70 as the main camera controller.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour
{
    public static bool isLock = false;
    public static bool isLockCameraMove=false;
    public MeshRenderer[] roofRenderers;
    public Transform target;
    public float distanceMax = 100;
    public float distanceMin = -100;
    public float distanceChange = 0.2f;

    //以下参数无需设置
    public float distance;

    Vector2 oldPosition1;
    Vector2 oldPosition2;

    /// <summary>
    /// Pan limits at the nearest and farthest zoom; distanceRatio here uses distance itself, so
    /// with -100 to 100 at 0 the x limit is 50 + 0.5 * 550 = 325.
    /// </summary>
    Vector3 minDistanceMovePos = new Vector3(50, 80, 0);
    Vector3 maxDistanceMovePos = new Vector3(600, 300, 0);


    private float distanceRatio { get { return (distance - distanceMin) / (distanceMax - distanceMin); } }

    public float maxMoveX{
        get{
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

    Vector3 movePosFrist;
    Vector3 movePosOver;
    public Vector3 movePos;
    private bool isDown;
    private bool setCameraParentPos;

    void LateUpdate()
    {
		
        if (isLock)
        {
            return;
        }
        float newDistance = 0;
        int touchCount = Input.touchCount;
        // A single touch only starts or ends a drag; release folds the drag offset into movePos.
        if (touchCount == 1 && !isLockCameraMove)
        {//触碰时开始或结束移动
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                movePosFrist = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
                isDown = true;
                movePosFrist.z = 0;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                isDown = false;
                movePos += movePosOver;
                movePosOver = Vector3.zero;
            }
        }
        else if (touchCount == 2)
        {//缩放相机
            
            // A second finger commits any drag in progress, so panning and zooming never mix.
            if (isDown)
            {//z支持缩放时停止移动
                isDown = false;
                movePos += movePosOver;
                movePosOver = Vector3.zero;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                Vector3 newPosition1 = Input.GetTouch(0).position;
                Vector3 newPosition2 = Input.GetTouch(1).position;
                // Both old points at zero mean the pinch has just begun: record them and skip this
                // frame.
                if (oldPosition1 == Vector2.zero && oldPosition2 == Vector2.zero)
                {
                    oldPosition1 = newPosition1;
                    oldPosition2 = newPosition2;
                    return;
                }

                //计算老的两点距离和新的两点间距离，变大要放大模型，变小要缩放模型
                float offset = Enlarge(oldPosition1, oldPosition2, newPosition1, newPosition2);
                // Only the direction matters: each frame the fingers spread adds distanceChange
                // and each frame they close subtracts it, 0.2 by default.
                if (offset == 0)
                {
                    return;
                }
                else if (offset > 0)
                {
                    newDistance += distanceChange;
                }
                else
                {
                    newDistance -= distanceChange;
                }
                Watchdog.Log("--------", newPosition1 + "\t" + newPosition2 + "\t" + newDistance + "\t" + offset);
                //记住最新的触摸点，下次使用
                oldPosition1 = newPosition1;
                oldPosition2 = newPosition2;
            }
        }
        else
        {
            // Any other touch count ends the pinch, so the next one starts from a fresh baseline.
            oldPosition1 = Vector2.zero;
            oldPosition2 = Vector2.zero;
        }
        if (isDown && !isLockCameraMove)
        {
            // The drag offset is remeasured from the start each frame, negated and capped by
            // spaceX/spaceY, with no minimum move distance.
            movePosOver = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0) - movePosFrist;
            movePosOver.z = 0;
            movePosOver.y *= -1;
            movePosOver.x *= -1;
            movePosOver.x = spaceX(movePosOver.x);
            movePosOver.y = spaceY(movePosOver.y);
        }

        distance += newDistance;
        if (distance > distanceMax)
        {
            distance = distanceMax;
        }
        else if (distance < distanceMin)
        {
            distance = distanceMin;
        }
        ChangeRoofAlpha(distance);

        // Position is written only when a target is assigned.
        if (target)
        {
            Vector3 newMovePos = CheckCameraPosition( movePos ) + movePosOver;
            newMovePos /= 70;
            Vector3 currentPos = new Vector3(newMovePos.x, newMovePos.y, distance);

            if (transform.localPosition != currentPos)
            {
                transform.localPosition = currentPos;
            }
        }
    }
    /// <summary>
    /// Clamps to the bounds and pulls movePos back to any bound it exceeded.
    /// </summary>
    Vector3 CheckCameraPosition(Vector3 newPos)
    {
        Vector3 resultPos = Vector3.zero;
        if (newPos.x > maxMoveX)
        {
            resultPos.x = movePos.x = maxMoveX;
        }
        else if(newPos.x < minMoveX){
            resultPos.x = movePos.x = minMoveX;
        }else{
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

    float Enlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    {
        float oldDistance = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
        float newDistance = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
        return newDistance - oldDistance;
    }

    /// <summary>
    /// spaceX and spaceY limit a drag delta so movePos plus it stays inside the bounds.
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
    /// <summary>
    /// Linear fade: alpha is 1 - distance / distanceMax, so 50 of 100 gives 0.5 and distanceMax
    /// gives 0; it sets _Color on the shared materials, changing them for every renderer using
    /// them.
    /// </summary>
    public void ChangeRoofAlpha(float currentDistance)
    {
        float alpha = 1 - currentDistance / distanceMax;
        foreach (var renderer in roofRenderers)
        {
            foreach (var material in renderer.sharedMaterials)
            {
                material.SetColor("_Color", new Color(1, 1, 1, alpha));
            }
        }
    }
    /// <summary>
    /// Shows or hides every roof object outright, apart from the fade.
    /// </summary>
    public void SetRoofEnable(bool enable)
    {
        foreach (var renderer in roofRenderers)
        {
            renderer.gameObject.SetActive(enable);
        }
    }
}
