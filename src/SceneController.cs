/*
 * Singleton, set in Awake, that drives the scene's look. It switches between winter and normal
 * style from the user's isWinterAfter flag, toggles the in-game and main-menu backgrounds and the
 * menu mask, and swaps the tree's shader.
 */
using UnityEngine;

public class SceneController : MonoBehaviour
{
    public static SceneController instance;

    public GameObject sceneBackgroundForInGame;
    public GameObject sceneBackgroundForMainMenu;  //游戏主界面
    public GameObject mainMenuMask;

    public SkinnedMeshRenderer treeRenderer;

    public SceneStyleController sceneStyleController;

    public enum SceneBackgroundType
    {
        InGame = 0,
        MainMenu = 1
    }

    public void RefreshScene()
    {
        SceneStyle style = GameManager.instance.user.isWinterAfter ? SceneStyle.winter : SceneStyle.normal;
        // Comparing with the current target means repeated calls in the same season do not call
        // ChangeSceneStyle again.
        if (style != sceneStyleController.targetStype)
        {
            sceneStyleController.ChangeSceneStyle(style);
        }
    }

    /// <summary>
    /// Unlike RefreshScene, this and SetNormalScene apply the style without comparing it to the
    /// current one.
    /// </summary>
    public void SetWinteScene()
    {
        sceneStyleController.ChangeSceneStyle(SceneStyle.winter);
    }

    public void SetNormalScene()
    {
        sceneStyleController.ChangeSceneStyle(SceneStyle.normal);
    }

    /// <summary>
    /// 显示场景背景
    /// </summary>
    /// <param name="sceneBackgroundType"></param>
    public void ShowSceneBackground(SceneBackgroundType sceneBackgroundType)
    {
        // Exactly one background stays active, and any value other than InGame counts as the main
        // menu.
        if (sceneBackgroundType == SceneBackgroundType.InGame)
        {
            sceneBackgroundForInGame.SetActive(true);
            sceneBackgroundForMainMenu.SetActive(false);
        }
        else
        {
            sceneBackgroundForInGame.SetActive(false);
            sceneBackgroundForMainMenu.SetActive(true);
        }
    }

    public void ShowSceneBackgroundForInGame()
    {
        sceneBackgroundForInGame.SetActive(true);
    }

    public void HideSceneBackgroundForInGame()
    {

    }

    /// <summary>
    /// GameMode and MainMenuMode switch the in-game background and the mask in opposite directions,
    /// and leave the main-menu background as it is.
    /// </summary>
    public void GameMode()
    {
        sceneBackgroundForInGame.SetActive(true);
        mainMenuMask.SetActive(false);
    }

    public void MainMenuMode()
    {
        sceneBackgroundForInGame.SetActive(false);
        mainMenuMask.SetActive(true);
    }

	void Awake()
    {
        instance = this;
    }

    void Start()
    {
        
    }

    void Update()
    {

    }

    public void SetTreeRenderQueue()
    {
        if (treeRenderer != null)
        {
            // Changing sharedMaterial affects every renderer that shares this material.
            // Shader.Find returns null if the shader is not in the build. ResetTreeRenderQueue
            // swaps back to the other shader.
            treeRenderer.sharedMaterial.shader = Shader.Find("Unlit/Transparent4001");
        }
    }

    public void ResetTreeRenderQueue()
    {
        if (treeRenderer != null)
        {
            treeRenderer.sharedMaterial.shader = Shader.Find("Unlit/Transparent3401");
        }
    }
}
