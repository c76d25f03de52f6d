/*
 * Switches the scene between the normal and winter styles and saves the choice in SerializeData
 * under CURRENT_SCENE_STYLE. A change shows that style's object set and hands the effect manager
 * the matching fog objects. It then refreshes effects in play mode and swaps each material's main
 * texture for its season variant from Resources. Start waits 0.1 s, then applies the saved style
 * or defaultStyle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneStyleController : MonoBehaviour
{
	[SerializeField]
	private SceneStyle defaultStyle;
	[SerializeField]
	private SceneEffectMangager effectMangager;

    /// <summary>
    /// Static, so GetSeasonTrail and currentStyle give every caller the style of the last applied
    /// change.
    /// </summary>
    static SceneStyle m_TargetStyle;
    [SerializeField]
	private Material[] AddMaterialByHand;
	[SerializeField]
	private GameObject[] normalObjs;
	[SerializeField]
	private GameObject[] winterObjs;
    [SerializeField]
    private GameObject frontFog;
    [SerializeField]
    private GameObject frontFogForMainMenu;
    [SerializeField]
    private GameObject frontFog_Winter;
    [SerializeField]
    private GameObject frontFogForMainMenu_Winter;
	/// <summary>
	/// Holds the materials already swapped during the current ChangeSceneStyle call so each one is
	/// handled once. The list is cleared at the end of that call.
	/// </summary>
	List<Material> AddMaterialByAuto;


    public static SceneStyle currentStyle { get { return m_TargetStyle; } }





	const string Key = "CURRENT_SCENE_STYLE";
	const string Path="Texture/ScenesTexture/Texture_";

	[ContextMenu ("ResetScenes")]
	public void ResetScenes()
	{
		// Clearing the key makes the next Start apply defaultStyle.
		SerializeData.instance.ClearKey (Key);
	}
	[ContextMenu ("ChangeScenes")]
	public void ChangeScenes()
	{
		ChangeSceneStyle (m_TargetStyle == SceneStyle.normal ? SceneStyle.winter : SceneStyle.normal);
	}


	public SceneStyle targetStype
	{
		get{ return m_TargetStyle;}
	}

	public static string GetSeasonTrail(){
		// Returns an empty string for normal and "-winter" for winter, matching the suffix on
		// season variants of effect names.
		return  m_TargetStyle == SceneStyle.normal ? string.Empty : "-" + m_TargetStyle.ToString();
	}

	IEnumerator Start()
	{

		AddMaterialByAuto = new List<Material>();
		yield return new WaitForSeconds(0.1f);
		if (SerializeData.instance.hasKey (Key))
		{
			m_TargetStyle=(SceneStyle)System.Enum.Parse(typeof(SceneStyle),SerializeData.instance.GetValue(Key));
			ChangeSceneStyle();
		}
		else
		{
			ChangeSceneStyle(defaultStyle);
		}
	}

	public void ChangeSceneStyle (SceneStyle style)
	{
		SerializeData.instance.SaveReach (Key, style.ToString ());
		m_TargetStyle = style;
		ChangeSceneStyle ();
	}


	public void ChangeSceneStyle()
	{
		if (winterObjs != null) {
			foreach (var element in winterObjs) {
				element.SetActive(false);
			}
		}
		if (normalObjs != null) {
			foreach (var element in normalObjs) {
				element.SetActive(false);
			}
		}
        GameObject[] currentObjs = null;
        bool wasActive = false;
        switch (m_TargetStyle) 
        {
		case SceneStyle.normal:
			currentObjs = normalObjs;
            // Each fog slot takes the new style's object along with the previous object's active
            // state, so fog visibility carries over. The other style's fog is hidden.
            wasActive = effectMangager.frontFog.activeSelf;
            effectMangager.frontFog = frontFog;
            effectMangager.frontFog.SetActive(wasActive);
            wasActive = effectMangager.frontFogForMainMenu.activeSelf;
            effectMangager.frontFogForMainMenu = frontFogForMainMenu;
            effectMangager.frontFogForMainMenu.SetActive(wasActive);
            frontFog_Winter.SetActive(false);
            frontFogForMainMenu_Winter.SetActive(false);
            break;
		case SceneStyle.winter:
			currentObjs = winterObjs;
            wasActive = effectMangager.frontFog.activeSelf;
            effectMangager.frontFog = frontFog_Winter;
            effectMangager.frontFog.SetActive(wasActive);
            wasActive = effectMangager.frontFogForMainMenu.activeSelf;
            effectMangager.frontFogForMainMenu = frontFogForMainMenu_Winter;
            effectMangager.frontFogForMainMenu.SetActive(wasActive);
            frontFog.SetActive(false);
            frontFogForMainMenu.SetActive(false);
			break;
        }
		if (currentObjs != null) {
			foreach (var element in currentObjs) {
				element.SetActive(true);
			}
		}
		// Skipped outside play mode, where the context menu can also run this.
		if(Application.isPlaying)
			effectMangager.RefreshEffect ();



		Renderer[] allRenders = GetComponentsInChildren<Renderer> ();
		if (AddMaterialByAuto == null || AddMaterialByAuto.Count < 1) {
			AddMaterialByAuto = new List<Material> ();
			foreach (Renderer rend in allRenders) {
				foreach (var mat in rend.sharedMaterials) {
					ChangeTexture (mat);
				}
			}
		} else {
			foreach (var mat in AddMaterialByAuto) {
				ChangeTexture (mat);
			}
		}

		if (AddMaterialByHand != null && AddMaterialByHand.Length > 0) {
			foreach (var element in AddMaterialByHand) {
				ChangeTexture (element);
			}
		}
		AddMaterialByAuto.Clear ();
	}

	public void ChangeTexture(Material m)
	{
		if (AddMaterialByAuto.Contains (m))
			return;

		if (m == null)
			return;

		Texture tex = m.mainTexture;
		if (tex == null)
			return;

		string texName = tex.name;
		// The style is read from the part after the first '-', so "Tree-winter" is winter. A name
		// without '-', or with an unknown second part, counts as normal.
		string[] nameParts = texName.Split(new char[]{'-'});
		SceneStyle currSceneStyle = SceneStyle.normal;
		if (nameParts !=null && nameParts.Length > 1) {
			try{
				currSceneStyle=(SceneStyle)System.Enum.Parse(typeof(SceneStyle),nameParts[1]);
			}catch{
				
			}
		}

		if (currSceneStyle == m_TargetStyle)
			return;
		// Going to winter, "Tree" becomes "Tree-winter" and is loaded from
		// "Texture/ScenesTexture/Texture_winter/Tree-winter". Going back to normal, "Tree-winter"
		// becomes "Tree" under Texture_normal.
		string targetSceneTail = m_TargetStyle == SceneStyle.normal ? string.Empty : "-" + m_TargetStyle.ToString ().ToLower ();
		if (currSceneStyle == SceneStyle.normal) {
			texName+=targetSceneTail;
		} else {
			texName=texName.Replace("-" + currSceneStyle.ToString ().ToLower(),targetSceneTail);
		}

		Texture seasonTexture=Resources.Load<Texture>(Path+m_TargetStyle+"/"+texName);
		// A missing variant leaves the material unchanged and unrecorded.
		if (seasonTexture != null) {
			m.mainTexture = seasonTexture;
			AddMaterialByAuto.Add (m);
		}

	}
}
public enum SceneStyle
{
	normal,
	winter
}
