/*
 * Scrolls two textured mesh layers, a back and a front one, by shifting their material texture
 * offsets on each physics step while not paused. Init loads copies of season-specific ground
 * textures and id-specific ruins textures. ChangeShowState picks which pair is shown. The
 * StartExplore methods combine reset, texture choice, full alpha and play or pause. Init must run
 * before the others, because it fills the renderer list and the textures that they use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BackgroundController : MonoBehaviour {
	/// <summary>
	/// The textureBlack.
	/// </summary>
	public MeshRenderer TextureBlack;

	/// <summary>
	/// The textureFront.
	/// </summary>
	public MeshRenderer TextureFront;

	public MeshRenderer TextureScreen;

	/// <summary>
	/// The background speed.
	/// </summary>
	public float BgSpeed = 1000;

	/// <summary>
	/// The front speed.
	/// </summary>
	public float FrontSpeed = 100;

	Texture groundAgo;
	Texture groundBack;

	Texture ruinesAgo;
	Texture ruinesBack;
	/// <summary>
	/// Maps the explore data id to the name of the front ruins texture. An id with no key here
	/// makes Init throw a KeyNotFoundException.
	/// </summary>
	static Dictionary<int , string> agoDic = new Dictionary<int, string>{
		{1, "A"},
		{2 , "C"},
		{3 , "D"},
		{4 , "E"},
		{5 , "E"},
		{6 , "A"},
		{7 , "C"},
		{8 , "C"},
		{9 , "B"},
		{10 , "E"},
		{11 , "D"},
		{12 , "B"},
		{13 , "D"},
		{14 , "C"},
		{15 , "D"},
		{16 , "B"},
		{17 , "E"},
		{18 , "C"},
		{19 , "D"},
		{20 , "E"}
	};

	/// <summary>
	/// Starts paused, so FixedUpdate scrolls nothing until Play is called.
	/// </summary>
	public bool IsPause = true;

	/// <summary>
	/// Filled in AwakeBackground. Until then it is empty, and SetRendersAlpha only records
	/// currentAlpha.
	/// </summary>
	List<MeshRenderer> alphaRender = new List<MeshRenderer>();
	bool isAwake = false;

	/// <summary>
	/// The direct.
	/// </summary>
	private int dirction = 1;
	void Awake(){
		// When Common.isMIMix returns true, the whole background is enlarged by 2 percent on x and
		// y.
		if (Common.isMIMix ()) {
			transform.localScale = new Vector3 (1.02f, 1.02f, 1);
		}
	}
	void AwakeBackground(){
		// The returned string is appended as a suffix to every texture path loaded here.
		string season = SceneStyleController.GetSeasonTrail ();
		// Textures are instanced copies so each controller owns its own; earlier copies are
		// destroyed first, as Init does for the ruins textures.
		if (groundAgo != null) {
			GameObject.Destroy (groundAgo);
		}
		if (groundBack != null) {
			GameObject.Destroy (groundBack);
		}
		groundAgo = GameObject.Instantiate(Resources.Load<Texture> ("Explore/ago/day30_outscene_foreground_a" + season));
		groundBack = GameObject.Instantiate(Resources.Load<Texture> ("Explore/back/day30_outscene_background_a" + season));

		// Clearing first keeps repeated Init calls from adding the same child renderers twice.
		alphaRender.Clear ();
		alphaRender.AddRange (transform.GetComponentsInChildren<MeshRenderer> ());

		// After this the background starts invisible, showing ground textures, and paused.
		SetRendersAlpha (0);

		ChangeShowState (true);
		IsPause = true;
	}
	public void Init(){
		AwakeBackground ();
		if (ruinesAgo != null) {
			GameObject.Destroy (ruinesAgo);
		}
		if (ruinesBack != null) {
			GameObject.Destroy (ruinesBack);
		}
		string season = SceneStyleController.GetSeasonTrail ();
		// The front path uses the letter from agoDic, and the back path uses the id itself. For id
		// 3 the front path ends in D plus the season suffix, and the back path ends in 3 plus the
		// suffix.
		ruinesAgo = GameObject.Instantiate(Resources.Load<Texture> ("Explore/ago/" + agoDic[GameManager.instance.exploreController.data.id] + season));
		ruinesBack = GameObject.Instantiate(Resources.Load<Texture> ("Explore/back/" + GameManager.instance.exploreController.data.id + season));
	}

	/// <summary>
	/// Shows the ground at full alpha with the step count at zero, without scrolling.
	/// </summary>
	public void StartExploreGroundPause(){

		ReSet ();

		ChangeShowState (true);
		SetRendersAlpha (1);
	}



	public void StartExploreGroundMove(){

		ReSet ();

		ChangeShowState (true);
		SetRendersAlpha (1);
		Play ();
	}

	/// <summary>
	/// Does not reset moveCount, so a later Play continues from the count already reached.
	/// </summary>
	public void StartExploreExploring(){

		ChangeShowState (false);
		SetRendersAlpha (1);
		Pause ();
	}

	bool isGround = true;

	/// <summary>
	/// The stored flag decides the x scale in the move methods. Ground shows half the texture width
	/// (0.5), and ruins show the full width.
	/// </summary>
	public void ChangeShowState(bool isGround = true){

		this.isGround = isGround;

		if (isGround) {
			TextureBlack.material.SetTexture ("_MainTex", groundBack);
			TextureFront.material.SetTexture ("_MainTex", groundAgo);
			TextureBlack.material.SetTextureScale ("_MainTex", new Vector2(0.5f,1));
			TextureFront.material.SetTextureScale ("_MainTex", new Vector2(0.5f,1));

			TextureBlack.material.SetTextureOffset ("_MainTex", new Vector2(0,0));
			TextureFront.material.SetTextureOffset ("_MainTex", new Vector2(0,0));
		} else {
			TextureBlack.material.SetTexture ("_MainTex", ruinesBack);
			TextureFront.material.SetTexture ("_MainTex", ruinesAgo);
			TextureBlack.material.SetTextureScale ("_MainTex", new Vector2(1,1));
			TextureFront.material.SetTextureScale ("_MainTex", new Vector2(1,1));
			TextureBlack.material.SetTextureOffset ("_MainTex", new Vector2(0,0));
			TextureFront.material.SetTextureOffset ("_MainTex", new Vector2(0,0));
		}

	}

	/// <summary>
	/// Play this instance.
	/// </summary>
	[ContextMenu("Play")]
	public void Play(){
		IsPause = false;
		// The sign of the scroll is +1 while exploreController.isMove is true and -1 otherwise.
		dirction = GameManager.instance.exploreController.isMove ? 1 : -1;
	}

	/// <summary>
	/// Pause this instance.
	/// </summary>
	[ContextMenu("Pause")]
	public void Pause(){
		IsPause = true;
	}

	int moveCount = 0;

	/// <summary>
	/// Offsets are left as they are until the next FixedUpdate after Play recomputes them from the
	/// zeroed count.
	/// </summary>
	public void ReSet(){
		
		moveCount = 0;
		Pause ();
	}

	public float currentAlpha;
	public void SetRendersAlpha(float f){
		currentAlpha = f;
		Color c = new Color (1, 1, 1, f);
		foreach (MeshRenderer item in alphaRender) {
			item.material.SetColor ("_Color" , c);
		}
	}

	/// <summary>
	/// Sets the start alpha at once, then tweens it over time. Each step also sets the HomePageView
	/// explore hour label to the same alpha and passes the value to update.
	/// </summary>
	public void ChangeAlpha(float fm , float to , float time , System.Action complete = null, System.Action<float> update = null){
		SetRendersAlpha (fm);
		TweenCenter.ValueTo (
			this.gameObject,
			fm, to, time, 0f, delegate(object obj) {
                float f = (float)obj;
				UIController.instance.GetUI<HomePageView> ().exploreHourLabel.alpha = f;
				SetRendersAlpha (f);
				if(update != null){
					update (f);
				}
			},delegate(object obj) {
				if(complete != null){
					complete ();
				}
			}
		);
	}

	private void MoveBackGround(){
		// The offset is moveCount times dirction divided by BgSpeed. With BgSpeed 1000, 500 steps
		// give an x offset of 0.5, or -0.5 when moving backwards.
		TextureBlack.material.SetTextureOffset ("_MainTex", new Vector2(1.0f / BgSpeed * moveCount * dirction, 0));
		TextureBlack.material.SetTextureScale ("_MainTex", new Vector2(isGround ? 0.5f : 1,1));
	}

	private void MoveFrontGround(){
			// Uses the same offset as the back layer, so both layers stay aligned. A y scale of
			// 0.99 shows 99 percent of the texture height.
			TextureFront.material.SetTextureOffset ("_MainTex", new Vector2(1.0f / BgSpeed * moveCount * dirction, 0));
			TextureFront.material.SetTextureScale ("_MainTex", new Vector2(isGround ? 0.5f : 1,0.99f));
	}

	/// <summary>
	/// Runs per physics step, so the scroll rate follows the fixed timestep and not the frame rate.
	/// </summary>
	void FixedUpdate() {
		if (!IsPause) {
			moveCount++;
			MoveBackGround ();
			MoveFrontGround ();
		}
	}
}
