/*
 * Keeps a UI object over a 3D target every frame while a target is set: it projects the target
 * position plus an offset through the game camera into screen space, then into UI world space.
 */
using UnityEngine;

public class FollowGameObject : MonoBehaviour {
    GameObject obj;
    Vector3 movePos = Vector3.zero;

    public void SetAim(GameObject obj) {
        this.obj = obj;
    }
    public void RefreshFollow() {
        Follow(obj,this.gameObject, movePos);
    }


    public void SetMovePos(Vector3 v3) {
        movePos = v3;
    }

    void Update() {
        if (obj != null) {
            Follow(obj, this.gameObject, movePos);
        }
    }


    public static void Follow(GameObject obj_3d, GameObject obj_2d,Vector3 movePos) {
        Vector3 tmpPos3D = CameraManager.instance.gameCamera.WorldToScreenPoint(obj_3d.transform.position + movePos);


        Vector3 tmpPos2D = UICamera.mainCamera.ScreenToWorldPoint(tmpPos3D);

        // The depth from the projection is dropped so the object sits at z 0.
        tmpPos2D.z = 0;
        obj_2d.transform.position = tmpPos2D;
    }

}
