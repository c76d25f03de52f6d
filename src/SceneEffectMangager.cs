/*
 * Runs the scene's particle effects and clickable scenery. RefreshEffect collects the
 * EffectsControllers under this object and plays only the base effects, matching them after the
 * season suffix is stripped from their names. It also loads one instance of each weather effect
 * for the current season into weatherDic, and SceneStyleController calls it after a style change.
 * Named effects are then played or stopped by substring lookup in the collected list. OnEvent
 * routes ClickSceneFun clicks by object name to trees, the vane, graves, road lamps or the help
 * view.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SceneEffectMangager : MonoBehaviour,IEventHandler
{
	public static SceneEffectMangager instance;
	public GameObject frontFog;
    public GameObject frontFogForMainMenu;
	public FairyActionController vane;
	public List<TreeActionController> treeList = new List<TreeActionController>();
	AudioSource weatherAudio;
	public List<GameObject> graveList = new List<GameObject>();
	EffectsController magicBennDrag;
	/// <summary>
	/// The weather keys are fixed. Their values stay null until RefreshEffect loads the instance
	/// for the current season, e.g. "RainLEffect-winter" in winter.
	/// </summary>
	Dictionary<string, EffectsController> weatherDic = new Dictionary<string, EffectsController>()
	{
		{"RainLEffect",null},
		{"RainSEffect",null},
		{"SnowSEffect",null},
		{"SnowLEffect",null},
		{"FogLEffect",null},
		{"FogSEffect",null},
		{"WindLEffect",null},
		{"WindSEffect",null}
	};
    [HideInInspector]
    public List<EffectsController> effects ;
	/// <summary>
	/// Set when a vane run and its sound start, and cleared when that run reports completion. While
	/// it is set, StartVane only reschedules.
	/// </summary>
	bool isLockVaneSound =false;
	AudioSource vaneAudio;
	bool isClickRoadLamp = false;

	/// <summary>
	/// RefreshEffect matches these after removing the season suffix, so "FireFlyEffect-winter"
	/// counts as "FireFlyEffect".
	/// </summary>
	public static List<string> baseSceneEffect = new List<string>(){"ChukouEffect","FireFlyEffect","LudengEffect"};
	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// RefreshEffect replaces the effects list, so it has to run before the drag effect is
		// added.
		RefreshEffect ();
		magicBennDrag = ResourcesManager.LoadGameEffect(transform, "MagicbeanEffect");
		FollowTarget ft = magicBennDrag.gameObject.AddComponent<FollowTarget>();
		ft.enabled = false;
		effects.Add (magicBennDrag);
		EventManager.instance.AddEventListener(EventEnum.ClickSceneFun,this);
	}

	public void ShowMagicEffect(Transform tf)
	{
		var magicEffect = ResourcesManager.LoadGameEffect(tf, "MagicbeanHPEffect");
		magicEffect.Play ();
		// The effect is cleared three seconds later. The null check covers an effect that was
		// destroyed in the meantime.
		Timer.RunTimer (() => {
			if(magicEffect!=null)
				magicEffect.Clear();
		}, 3);
	}

	public void ShowMagicDragEffect(Transform tf)
	{
		var ft = magicBennDrag.GetComponent<FollowTarget>();
		ft.target = tf;
		ft.enabled = true;
		magicBennDrag.Play ();
	}

	public void StopMagicDragEffect()
	{
		var ft = magicBennDrag.GetComponent<FollowTarget>();
		ft.enabled = false;
		magicBennDrag.Stop ();
	}

	/// <summary>
	/// Returns the first collected effect whose GameObject name contains the given text, or null
	/// when none does.
	/// </summary>
	EffectsController GetEffect(string name)
	{
		foreach (var element in effects) {
			if (element.name.Contains (name)) {
				return element;
			}
		}
		return null;
	}

	public void RefreshEffect()
	{
        if (effects!=null && effects.Count > 0)
        {
            foreach (var effect in effects)
            {
                if (effect != null)
                {
                    effect.Play();
                }
            }
        }
        effects = GetComponentsInChildren<EffectsController>().ToList ();
		foreach (var effect in effects) {
			if (effect != null) {
				string effectName=effect.name;
				if(!string.IsNullOrEmpty(SceneStyleController.GetSeasonTrail()))
				{
					effectName=effectName.Replace(SceneStyleController.GetSeasonTrail(),string.Empty);
				}
				if(baseSceneEffect.Contains(effectName))
				{
					effect.Play();
				}
				else
				{
					effect.Stop();
				}
			}
		}
		// The keys are copied to an array because the loop assigns into weatherDic while it walks
		// the keys.
		var wKeys = weatherDic.Keys.ToArray ();
		var trail = SceneStyleController.GetSeasonTrail();
		foreach (var key in wKeys) 
		{
			var sceneEffect = ResourcesManager.LoadGameEffect(transform, key+trail);
			if(sceneEffect!=null)
			{
				// Each new instance is activated but left stopped unless the instance it replaces
				// was playing.
				sceneEffect.gameObject.SetActive(true);
				sceneEffect.Stop();
				// A weather effect that was playing carries over to the new season's instance; the
				// old instance is destroyed either way.
				if(weatherDic[key]!=null)
				{
					if(weatherDic[key].isPlaying)
						sceneEffect.Play();
					weatherDic[key].Stop();
					Destroy(weatherDic[key].gameObject);
				}
				weatherDic[key]=sceneEffect;

			}
		}
	}

	public void StopEffect(string effectName)
	{
		var effect = GetEffect (effectName);
		if (effect != null) {
			effect.Stop ();
		} else {
			Watchdog.LogError ("[StopEffect]", "effectName not found" + effectName);
		}
	}

	public void PlayEffect(string effectName)
	{
		var effect = GetEffect (effectName);
		if (effect != null) {
			effect.Play ();
		} else {
			Watchdog.LogError ("[PlayEffect]", "effectName not found" + effectName);
		}
	}

	public void StopWeatherEffect(string effectName)
	{
		// Unknown names are ignored. This stops the single weatherAudio source, which holds only
		// the sound of the last PlayWeatherEffect call. Wind keys also halt the vane.
		if (weatherDic.ContainsKey (effectName)) {
			weatherDic [effectName].Stop ();
			if(weatherAudio!=null)
					weatherAudio.Stop();
			if(effectName.StartsWith("Wind"))
				{
					PauseVane();
				}
		}
	}

	/// <summary>
	/// "RainLEffect"
	/// "RainSEffect"
	/// "SnowSEffect"
	/// "SnowLEffect"
	/// "FogLEffect"
	/// "FogSEffect"
	/// "WindLEffect"
	/// "WindSEffect"
	/// </summary>
	/// <param name="effectName"></param>
	public void PlayWeatherEffect(string effectName)
	{
		// Unknown names are ignored. A known name is saved on the user, and it needs RefreshEffect
		// to have loaded its instance, since a null entry cannot Play.
		if (weatherDic.ContainsKey (effectName)) {
			GameManager.instance.user.weatherEffect = effectName;
			weatherDic[effectName].Play();
			weatherAudio=AudioManager.PlayBSFX("Weather_"+effectName,true,false);
				if(effectName.StartsWith("Wind"))
				{
					StartVane();
				}
		}
	}

    public void Play30DayEffect(System.Action action = null)
    {
        // Nothing happens on day zero. Otherwise the sound starts at 0.5 s, and after 4 s the
        // optional action runs before isShowDayEffect is cleared.
        if (GameManager.instance.currentDay == 0) {
            return;
        }
        Timer.DelayTrigger(0.5f,()=>{
            AudioManager.PlaySFX(SoundID.Start_Day_Light_Effect);
        });

        CameraController.instance.isShowDayEffect = true;
        GameManager.isLockHomePage = true;
        var dayEffect = GetEffect("29daysEffect");
        dayEffect.Play();
        Timer.RunTimer(()=>{
            if(action!=null)
                action();
            CameraController.instance.isShowDayEffect = false;
        },4);

    }

	public void ChangeFrontFogState(bool b)
	{
		frontFog.gameObject.SetActive (b);
	}

	public void StartVane(bool isLoop=true)
	{
		
		// While an earlier vane run is still locked, nothing plays. A looping call only pushes the
		// next try 120 to 299 seconds out, because the integer Random.Range excludes its maximum.
		if (isLockVaneSound) {
			if(isLoop)
			{
				Timer.Stop(vane.gameObject,"LoopVane");
				Timer.RunTimer(vane.gameObject,()=>{
					StartVane();
				},Random.Range(120,300),null,"LoopVane");
			}
			return;
		}
			vane.StartAction (BaseActionController.ActionType.scene_a, () => {
				isLockVaneSound = false;

			if(isLoop)
				{
					Timer.Stop(vane.gameObject,"LoopVane");
					Timer.RunTimer(vane.gameObject,()=>{
						StartVane();
					},Random.Range(120,300),null,"LoopVane");
				}
			});

		// The vane sound is skipped during exploration, but the lock is still set.
		if(!GameManager.instance.exploreController.isExplore)
			vaneAudio=AudioManager.PlaySFX("Scene_vane",false,false);
			
			isLockVaneSound = true;
	}

	public void PauseVane()
	{
		vane.StopAction ();
		// The loop timer and the vane sound are touched only while a run is locked.
		if (isLockVaneSound) {
			Timer.Stop(vane.gameObject,"LoopVane");
			AudioManager.instance.GetChannel(AudioManager.ChannelID.SFX).FadeStop(vaneAudio);
		}
	}


	public void ClickTree(GameObject obj)
	{

		foreach (var element in treeList) 
		{
			if(obj==element.gameObject)
			{
				element.ClickTree();
				break;
			}
		}
	}



	public void OnEvent (EventEnum e, Character character = null, object obj = null)
	{
		// Only ClickSceneFun with a GameObject payload is handled. The name prefixes are tested in
		// order, and the first match wins.
		switch (e) {
		case EventEnum.ClickSceneFun:
			if(obj is GameObject)
			{
				GameObject clicked=(GameObject)obj;

				if(clicked.name.StartsWith("SF_Tree"))
				{
					ClickTree(clicked);
				}
				else if(clicked==vane.gameObject)
				{
					// A direct click plays the vane once without scheduling a loop.
					StartVane(false);
				}
				else if(clicked.name.StartsWith("SF_Grave_"))
				{
					// The number after "SF_Grave_" is a 1-based index, so "SF_Grave_2" shows the
					// description of the second dead character.
					ShowGraveChat(int.Parse(clicked.name.Replace("SF_Grave_",string.Empty)));
				}
				else if(clicked.name.StartsWith("SF_RoadLamp"))
				{

               
					// The full clicked name is used as the effect name, so the lamp's effect name
					// must contain it.
					ClickRoadLamp(clicked.name);
				}
			else if(clicked.name.StartsWith("SF_AvpHelp"))
					{
                      UIController.instance.Show<AvpHelpView>();
                    }
			}
			break;
		}
	}




	void ClickRoadLamp(string str)
	{
		// Clicks are ignored in winter and for 2 s after an accepted click.
		if (isClickRoadLamp) {
			return;
		}
		if (SceneStyleController.currentStyle == SceneStyle.winter) {
			return;
		}
		isClickRoadLamp = true;
		PlayEffect (str);
		AudioManager.PlaySFX ("Scene_RoadLamp",false,false);
		Timer.RunTimer (() => {
			isClickRoadLamp=false;
		},2);
			
	}

	
	public void StopCompleteGameEffect()
	{
		StopEffect("CompleteGameEffect");
		StopAudioSource ("CompleteGameEffect");
	}
	/// <summary>
	/// Stops and forgets the audio tracked under key. Keys that are not present are ignored.
	/// </summary>
	void StopAudioSource(string key)
	{
		if (effectAudioDic.ContainsKey (key)) {
			if (effectAudioDic [key] != null)
				effectAudioDic [key].Stop ();
			effectAudioDic.Remove(key);
		}
	}
	Dictionary<string, AudioSource> effectAudioDic = new Dictionary<string, AudioSource>();

	public void PlayCompleteGameEffect()
	{
		var completeEffect = GetEffect ("CompleteGameEffect");
		if (completeEffect == null) {
			// Loaded on first use and added to effects, so later GetEffect and StopEffect calls
			// can find it.
			completeEffect = ResourcesManager.LoadGameEffect (transform, "CompleteGameEffect");
			effects.Add(completeEffect);
		}
		completeEffect.gameObject.SetActive (true);
		completeEffect.Play ();
		// Dictionary.Add throws if the key is already present, so each play must be followed by
		// StopCompleteGameEffect before the next one.
		effectAudioDic.Add ("CompleteGameEffect", AudioManager.PlaySFX ("Effect_CompleteGame", true, false));
	}

	public void PlayMoveAimEffect(Vector3 v3)
	{
		var mark = GetEffect ("MoveAimMark");
		// Stopping before moving makes the mark restart at the new position.
		mark.Stop ();
		mark.transform.position = v3;
		mark.Play ();
	}

    public void HideGrave()
    {
        foreach (var element in graveList) {
           
                element.SetActive(false);
           
        }
    }

	public void RefreshGrave()
	{
        HideGrave();
        var deathChas = GetDeathChaList();
        // Shows as many graves, in list order, as there are dead characters, so graveList needs at
        // least that many entries. Six or more completes "GraveSix".
        if (deathChas.Count >= 6)
        {
            GameAchievementManager.instance.CompleteAchivement("GraveSix");
        }
        for (int i=0;i<deathChas.Count;i++) {

            graveList[i].gameObject.SetActive(true);

        }
	}

	void ShowGraveChat(int graveIndex)
	{
		HintWidget.instance.Show (GetGraveInfo (graveIndex),3);
	}

	string GetGraveInfo(int graveIndex)
	{
		int id=GetDeathChaList() [graveIndex - 1];
		return GameDataManager.instance.chaDataDic [id].graveDesc;
	}

	List<int> GetDeathChaList()
	{
        // Dead characters are the team ids no longer present in chaIds, kept in team order; grave
        // numbering follows this order.
        return GameManager.instance.user.teams.Where(id => !GameManager.instance.chaIds.Contains(id)).ToList();

    }
}
