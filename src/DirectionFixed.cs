/*
 * Keeps this object's yaw fixed while its parent turns, and turns the character toward the next
 * navigation corner while it moves. SetActionController must be called first, because it captures
 * the target yaw from the animation object. Until then Update does nothing.
 */
using UnityEngine;

public class DirectionFixed : MonoBehaviour
{

    private FairyActionController actionController;
    public float moveY;
    private Vector3 lastCorner = Vector3.zero;

    public void SetActionController(FairyActionController actionController)
    {
        this.actionController = actionController;
        // Angles above 180 become the angle minus 360, so 270 becomes -90 and 200 becomes -160.
        moveY = actionController.animation.gameObject.transform.localRotation.eulerAngles.y;
        if (moveY > 180)
        {
            moveY = moveY - 360;
        }
    }

    public void RefreshFace()
    {
        var parentY = this.transform.parent.transform.localEulerAngles.y;
        // Subtracting the parent's yaw cancels it. For example, moveY -90 under a parent at 30
        // gives a local yaw of -120.
        this.transform.localEulerAngles = new Vector3(0, moveY - parentY, 0);
        // corners[1] is the next waypoint, and ChangeDirection runs only when that waypoint
        // changes.
        if (actionController.nav.path.corners.Length > 1 && lastCorner != actionController.nav.path.corners[1])
        {
            lastCorner = actionController.nav.path.corners[1];
            actionController.ChangeDirection(lastCorner);
        }
    }

    void Update()
    {
        if (actionController != null && actionController.isMovingWork)
        {
            RefreshFace();
        }
    }
}
