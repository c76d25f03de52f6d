/*
 * Raises ClickSceneObj when a single touch ends over an object whose name starts with SO_,
 * raycasting from the main camera in Update. Search maps SO_ and MP_Point objects to their events
 * for a caller that already holds the hit object.
 */
using System;
using UnityEngine;
/// <summary>
/// 结算界面相机控制类
/// </summary>
public class SceneCamera : MonoBehaviour
{
    public SceneCamera() { }

	void Update ()
	{
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    string name = hit.transform.gameObject.name;
                    if (name.StartsWith("SO_"))
                    {
                        EventManager.instance.OnEvent(EventEnum.ClickSceneObj, hit.transform.gameObject);
                    }
                }
            }
        }
	}

    public void Search(GameObject obj)
    {
        string name = obj.name;
        if (name.StartsWith("SO_"))
        {
            EventManager.instance.OnEvent(EventEnum.ClickSceneObj, obj);
        }
        else if (name.StartsWith("MP_Point"))
        {
            EventManager.instance.OnEvent(EventEnum.ChooseMapPoint, obj);
        }
    }
}
