using UnityEngine;

public class ChangeUiStyle : MonoBehaviour {

    /// <summary>
    /// 纹理图正常
    /// </summary>
    [SerializeField]
    private UITexture uITexture;

    /// <summary>
    /// 正常想x
    /// </summary>
    [SerializeField]
    private Texture normal;

    /// <summary>
    /// 冬天
    /// </summary>
    [SerializeField]
    private Texture winter;
	// Use this for initialization
    void OnEnable()
    {
        // Applied each time the object is enabled; any other style leaves the texture as it is.
        switch(SceneStyleController.currentStyle)
        {
            case SceneStyle.normal:
                {
                    uITexture.mainTexture = normal;
                    break;
                }
            case SceneStyle.winter:
                {
                    uITexture.mainTexture = winter;
                    break;
                }
        }
    }
	// Update is called once per frame
	void Update () {
	
	}
}
