// Stand-in for NGUI: UICamera.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a camera as the one that draws and touches the UI. Its statics give that camera and the
/// object under the finger, which here is the object the host is tapping.
/// </summary>
public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> cameras = new List<UICamera>();

    /// <summary>
    /// The camera of the first live UICamera; with none, the scene's main camera.
    /// </summary>
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera uiCamera in cameras)
            {
                if (uiCamera != null)
                {
                    Camera camera = uiCamera.GetComponent<Camera>();
                    if (camera != null)
                    {
                        return camera;
                    }
                }
            }
            return Camera.main;
        }
    }

    public static GameObject hoveredObject
    {
        get { return Host.TappedObject; }
    }

    void Awake()
    {
        cameras.Add(this);
    }

    void OnDestroy()
    {
        cameras.Remove(this);
    }
}
