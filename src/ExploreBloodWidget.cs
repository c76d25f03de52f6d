/*
 * Shows a fairy's health bar and keeps it above a followed object. SetFairy links fairy and widget
 * both ways, fills the bar and places it before showing it; Update repositions it from the explore
 * camera's view into the UI camera's space.
 */
using UnityEngine;

public class ExploreBloodWidget  : MonoBehaviour {

    public UISprite blood;
    public Fairy fairy;

    public bool isDestory = true;

    private GameObject followObj ;

    private Vector3 lastPos = Vector3.zero;
    private static Vector3 offPos = new Vector3(0,3,0);

    public void SetFairy(Fairy fairy) {
        this.fairy = fairy;
        fairy.bloodWidget = this;
        RefreshBlood();
        // Places the widget before it becomes visible.
        Update();
        this.gameObject.SetActive(true);
    }

    public void SetFollowObj(GameObject obj) {
        this.followObj = obj;
    }

    public void Hide() {
        this.gameObject.SetActive(false);
    }

    public void RefreshBlood() {
        // Float division, so 30 of 120 hp gives 0.25.
        blood.fillAmount = fairy.hp * 1.0f / (fairy.liveParasMax[Fairy.LivePara.hp] * 1.0f);
    }


    void Update() {
        // Only recomputes when the followed object has moved.
        if (followObj != null && followObj.transform.position != lastPos) { 
            lastPos = followObj.transform.position;
            Vector3 screenPos = CameraManager.instance.exploreCamera.WorldToScreenPoint(followObj.transform.position + offPos);
            Vector3 uiPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
            uiPos.z = 0;
            this.gameObject.transform.position = uiPos;
        }
    }

}
