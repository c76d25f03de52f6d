/*
 * Scrolls the textures of three fog meshes sideways each frame while not paused. Play and Pause
 * toggle the scrolling.
 */
using UnityEngine;

public class FogController : MonoBehaviour
{

    public MeshRenderer ForntMesh;
    public MeshRenderer MiddleMesh;
    public MeshRenderer BackMesh;
    private bool IsPause = false;

    private float overX = 0;
    [SerializeField]
    private float direction = 1.0f;
    private float move = 0.0005f;

    public void Play()
    {
        IsPause = false;
    }

    public void Pause()
    {
        IsPause = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!IsPause)
        {
            // Under a weather effect whose name starts with "Wind", the fog moves 0.002 per frame,
            // four times the normal 0.0005.
            if (GameManager.instance.user != null && GameManager.instance.user.weatherEffect.StartsWith("Wind"))
            {
                overX += 0.002f * direction;
            }
            else
            {
                overX += move * direction;
            }
            // The remainder keeps the offset within one texture width. For example, 1.0004 becomes
            // 0.0004.
            overX = overX % 1;
            ForntMesh.material.SetTextureOffset("_MainTex", new Vector2(overX, 0));
            MiddleMesh.material.SetTextureOffset("_MainTex", new Vector2(overX, 0));
            BackMesh.material.SetTextureOffset("_MainTex", new Vector2(overX, 0));
        }
    }
}
