/*
 * Holds the scene cameras and switches between the in-game and main menu ones, setting scene mode
 * and front fog to match. Awake wires CameraController.instance from the in-game camera and starts
 * with only the main menu camera active, so anything reading CameraController.instance needs it to
 * have run. Camera components are fetched once and cached.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour{
    /// <summary>
    /// 当前的相机类型
    /// </summary>
    public enum cameraType
    {
        InGameCam,
		MainMenuCam
    }

    public static CameraManager instance;

	public GameObject GO_mainmenuCam;
	public GameObject GO_ingameCam;
    public GameObject GO_exploreCam;

	private Camera _gameCamera;

    /// <summary>
    /// Fetched on first use and kept, so later reads skip GetComponent.
    /// </summary>
    public Camera gameCamera
    {
        get
        {
            if (_gameCamera == null)
            {
                _gameCamera = GO_ingameCam.GetComponent<Camera>();
            }
            return _gameCamera;
        }
    }

    private Camera _exploreCamera;
    public Camera exploreCamera
    {
        get
        {
            if (_exploreCamera == null)
            {
                _exploreCamera = GO_exploreCam.GetComponent<Camera>();
            }
            return _exploreCamera;
        }
    }

    public void  ShowCamera(cameraType cameraType)
    {
        switch (cameraType)
        {
            case cameraType.InGameCam:
                GO_ingameCam.gameObject.SetActive(true);
                GO_mainmenuCam.gameObject.SetActive(false);
                SceneController.instance.GameMode();
                SceneEffectMangager.instance.ChangeFrontFogState(true);
                break;
			case cameraType.MainMenuCam:
                // Returning to the menu first snaps the in-game camera back to zero, so the next
                // game starts centred at zoom 0.
                CameraController.instance.ResetCameraToZero();
				GO_ingameCam.gameObject.SetActive (false);
				GO_mainmenuCam.gameObject.SetActive (true);
				SceneController.instance.MainMenuMode ();
                SceneEffectMangager.instance.ChangeFrontFogState(false);
                break;
        }
    }

    void Awake() {
        Debug.Log("GameManager");
        instance = this;
		Init ();
    }

	void Init(){
        GO_ingameCam.gameObject.SetActive(false);
		CameraController.instance=GO_ingameCam.GetComponent<CameraController> ();
		GO_mainmenuCam.gameObject.SetActive(true);
	}

    void Start()
    {
    }

    void Update()
    {
    }
}
