// The start: does the engine's part for the game's two scenes (the splash and the main scene), runs the frames
// and turns each typed line into input. Everything else is the game's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	// Desks placed in the main scene: id and the desk class the object carries.
	static readonly (int id, Type type)[] sceneDesks = {
		(201, typeof(Desk)), (202, typeof(Greenhouse)), (209, typeof(Desk)), (212, typeof(Desk)), (213, typeof(Guitar)),
		(214, typeof(Desk)), (501, typeof(Furnace)), (504, typeof(Radio)), (506, typeof(ActionDesk)), (507, typeof(ActionDesk)), (508, typeof(Wood)) };

	public static void Main(string[] args)
	{
		Server.LocalServer server = null;
		if (args.Contains("--server"))
		{
			server = Server.LocalServer.Start();
			Environment.SetEnvironmentVariable("GAME_NET_HOST", server.Host);
		}
		Boot("game.prefs", Environment.TickCount);
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			Console.WriteLine(Run(line));
		}
		Host.Quit();
		if (server != null) server.Stop();
	}

	/// <summary>Points the engine at the game's data and the PlayerPrefs file, registers the scenes and opens the splash.</summary>
	public static void Boot(string prefsFile, int seed)
	{
		Host.SetResourcesRoot(Path.Combine(AppContext.BaseDirectory, "Resources"));
		Host.SetPlayerPrefsFile(prefsFile);
		Host.Seed(seed);
		Host.RegisterScene(0, BuildSplash);
		Host.RegisterScene(1, BuildMain);
		Host.LoadScene(0);
		Host.RunSeconds(8f);
	}

	static T Make<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = Host.CreatePlaceholder(name);
		if (parent != null) go.transform.SetParent(parent);
		return go.AddComponent<T>();
	}

	public static void BuildSplash()
	{
		Make<LicenseManager>("LicenseManager");
		Make<ChangeScenceManager>("ChangeScenceManager");
	}

	public static void BuildMain()
	{
		// The characters' prefabs carry the character controller that Character casts to.
		foreach (string row in Resources.Load<TextAsset>("Data/ChaData").text.Split('\n'))
			Host.CreatePrefab(string.Format("Prefab/Cha/NO_{0:000}", int.Parse(row.Split('|')[0])), typeof(CharacterActionController));
		// The bug's prefab wires its event object to the walker on the same object.
		BugEventObject bug = Host.CreatePrefab("Prefab/EventPrefab/SO_Bug", typeof(BugEventObject)).GetComponent<BugEventObject>();
		bug.actionController = bug.GetComponent<FairyActionController>();
		// The loading screen's prefab opens it over the view underneath.
		Host.CreatePrefab("Prefab/UI/View/LoadingView", typeof(LoadingView)).GetComponent<LoadingView>().keepOnScreenIfOtherUiOpen = true;
		// The menu's prefab wires the settings page's sliders to its volume handlers, and the gift button (the
		// object of the gift's collider, off while the gift waits) to the gift.
		MainMenuView menu = Host.CreatePrefab("Prefab/UI/View/MainMenuView", typeof(MainMenuView)).GetComponent<MainMenuView>();
		Wire(menu.giftView.transform.Find("myCollider").gameObject, menu.giftView, "OnGiftBtnClick");
		// Continue shows only when there is a save.
		Wire(menu.mainMenuButtons.UIW_continueButton.gameObject, menu, "OnClickContinue");
		GameSettingsView settings = menu.gameSettingsView;
		settings.UIS_soundEffectSlider.onChange.Add(new EventDelegate(settings, "OnUpdateSoundVolume"));
		settings.UIS_musicEffectSlider.onChange.Add(new EventDelegate(settings, "OnUpdateMusicVolume"));
		// Each of its pages keeps its parts in the container that fades the page in and out.
		foreach (MainMenuSubView page in new MainMenuSubView[] { settings, menu.developerPageSubView })
			foreach (Transform part in page.transform.Cast<Transform>().Where(t => t != page.UIW_container.transform).ToList())
				part.SetParent(page.UIW_container.transform);
		// The dialogs' button labels sit on the buttons they show only when offered.
		PublicDialogView dialog = Host.CreatePrefab("Prefab/UI/View/PublicDialogView", typeof(PublicDialogView)).GetComponent<PublicDialogView>();
		dialog.confirmLabel.transform.SetParent(dialog.confirmBtn.transform);
		dialog.cancelLabel.transform.SetParent(dialog.cancelBtn.transform);
		Wire(dialog.confirmBtn, dialog, "OnClickConfirm");
		Wire(dialog.cancelBtn, dialog, "OnClickCancel");
		CharaDialogView line = Host.CreatePrefab("Prefab/UI/View/CharaDialogView", typeof(CharaDialogView)).GetComponent<CharaDialogView>();
		line.confirmLabel.transform.SetParent(line.confirmBtn.transform);
		line.cancelLabel.transform.SetParent(line.cancelBtn.transform);
		Wire(line.confirmBtn, line, "OnClickConfirm");
		// With no choice offered, a tap on the line goes on.
		Wire(line.gameObject, line, "OnClickConfirm");
		line.gameObject.AddComponent<LineTap>().line = line;
		Wire(line.cancelBtn, line, "OnClickCancel");
		Wire(line.clueBtn, line, "OnClickClue");
		// A character's speech bubble offers its choices on buttons it shows when asked.
		BubbleWidget bubble = Host.CreatePrefab("Prefab/UI/Widget/BubbleWidget", typeof(BubbleWidget)).GetComponent<BubbleWidget>();
		Wire(bubble.btnConfirm, bubble, "OnClickConfirm");
		Wire(bubble.btnCancel, bubble, "OnClickCancel");
		// The desk panel locks the scene camera while it shows (DeskCreateView.RefreshMode) and frees it when it hides.
		DeskCreateView deskView = Host.CreatePrefab("Prefab/UI/View/DeskCreateView", typeof(DeskCreateView)).GetComponent<DeskCreateView>();
		deskView.isMaskView = true;
		// Its buttons take taps through their colliders, which UIWidgetTools turns off to grey them.
		Wire(deskView.btnCreate, deskView, "OnClickCreate");
		Wire(deskView.btnRepair, deskView, "OnClickRepair");
		Wire(deskView.btnLearm, deskView, "OnClickLeram");
		Wire(deskView.btnPlayMusic, deskView, "OnClickCreate");
		// The black backdrop closes the panel (the guide greys it).
		Wire(deskView.blackBtn, deskView, "OnClickReturen");
		// The placing mode's confirm and cancel sit in the group it shows only while a desk is placed.
		foreach (var (name, handler) in new[] { ("btnConfirm", "OnClickConfirm"), ("btnCancel", "OnClickCancel") })
			Wire(Make<BoxCollider>(name, deskView.createBtnGroup.transform).gameObject, deskView, handler);
		// Its desk's panel shows one of three layers; each holds the parts it shows.
		DeskInfo info = deskView.deskInfo;
		info.extraDesc.transform.SetParent(info.descLayer.transform);
		info.learnContainerParent.transform.SetParent(info.learnLayer.transform);
		// The diary is a mask view (it locks the scene camera while it shows), and its day tabs each pick
		// their own day.
		NoteView diary = Host.CreatePrefab("Prefab/UI/View/NoteView", typeof(NoteView)).GetComponent<NoteView>();
		diary.isMaskView = true;
		Transform days = diary.transform.Find("myNoteDaysPan");
		GameObject dayTab = days.Find("myDayPre").gameObject;
		dayTab.SetActive(false);
		dayTab.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(days.GetComponent<NoteDaysPan>(), "DayClick")
			{ parameters = new[] { new EventDelegate.Parameter { obj = dayTab.AddComponent<UILabel>() } } });
		// A diary line that keeps a picture offers a button that opens it. The lines come from the role prefab of the
		// day's timeline prefab; the start gives it a line prefab of its own, with the button wired.
		NoteRole role = diary.transform.Find("myTimeLinePre").GetComponent<NoteTimeLine>().transform.Find("myRolePre").GetComponent<NoteRole>();
		NoteTalking talking = Host.CreatePrefab("Prefab/UI/Widget/NoteTalking", typeof(NoteTalking)).GetComponent<NoteTalking>();
		typeof(NoteRole).GetField("myTalkingPre", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(role, talking.gameObject);
		Wire(talking.transform.Find("myOpenImageBtn").gameObject, talking, "OpenImageBtnClick");
		// The notebook's buttons, each shown only in the modes and on the days that offer it, and the death
		// page's Back (after day 1).
		NoteBookView notebook = Host.CreatePrefab("Prefab/UI/View/NoteBookView", typeof(NoteBookView)).GetComponent<NoteBookView>();
		Wire(notebook.btnLeft, notebook, "LeftClickStart");
		Wire(notebook.btnRight, notebook, "RightClickStart");
		Wire(notebook.btnTimeShuttle, notebook, "OnClick_TimeShuttle");
		Wire(notebook.btnContinue, notebook, "OnClick_ContinueOrGameOver");
		Wire(notebook.btnBackToDie, notebook, "OnClickBackToDiePage");
		Wire(notebook.btnBack, notebook, "OnClick_Back");
		Wire(notebook.dieWidget.transform.Find("btn_Back").gameObject, notebook.dieWidget, "OnClickBack");
		// The map's prefab: Go takes taps through its collider (greyed off), and a button per ruin (0 marks home)
		// sits under its buttons controller.
		MapView map = Host.CreatePrefab("Prefab/UI/View/MapView", typeof(MapView)).GetComponent<MapView>();
		Wire(map.Btn_Go, map, "OnClick_Go");
		foreach (int id in new[] { 0, 1, 2, 3 })
		{
			MapBtn mapBtn = Make<MapBtn>("MapBtn_" + id, map.btnsController.transform);
			mapBtn.ID = id;
			mapBtn.gameObject.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(mapBtn, "OnClick_Btn"));
		}
		// A shelf cell's prefab is dragged through its collider (the shelf turns its cells' colliders off while
		// it slides or hides, the feed guide all but one).
		Host.CreatePrefab("Prefab/UI/Widget/ItemWidget", typeof(ItemWidget), typeof(BoxCollider));
		// An item cell's prefab hands its taps to the cell (the bags and the chest list them).
		WarehouseItemWidget cell = Host.CreatePrefab("Prefab/UI/Widget/WarehouseItemWidget", typeof(WarehouseItemWidget)).GetComponent<WarehouseItemWidget>();
		cell.gameObject.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(cell, "OnWidgetClick"));
		// The explore bag's prefab keeps its chest list hidden until a chest is opened; its use and discard
		// buttons sit on the panel that shows for a chosen item, use greyed for what can't be used.
		ExploreBagWidget bag = Host.CreatePrefab("Prefab/UI/Widget/ExploreBagWidget", typeof(ExploreBagWidget)).GetComponent<ExploreBagWidget>();
		bag.chestWidget.gameObject.SetActive(false);
		bag.useGameObj.transform.SetParent(bag.executeGameObj.transform);
		bag.discardGameObj.transform.SetParent(bag.executeGameObj.transform);
		Wire(bag.useGameObj, bag, "OnClickUse");
		Wire(bag.discardGameObj, bag, "OnClickDiscard");

		// The desks the workbench builds (its designs in ActionDesk) load from prefabs that carry their id.
		foreach (int id in new[] { 203, 204, 205, 206, 207, 208, 210, 211 })
			Host.CreatePrefab("Prefab/Scene/SO_" + id, typeof(Desk)).GetComponent<Desk>().deskId = id;

		// Singletons that others reference come first, so the references find them.
		SceneEffectMangager effects = Make<SceneEffectMangager>("SceneEffectMangager");
		Make<TextureEffectController>("29daysEffect", effects.transform);
		foreach (string effect in SceneEffectMangager.baseSceneEffect)
			Make<EffectsController>(effect, effects.transform);
		Make<LightEffectManager>("LightEffectManager");
		Make<OverlayEffect>("OverlayEffect");
		Make<CollectItemManager>("CollectItemManager");
		ExploreScene explore = Make<ExploreScene>("ExploreScene");
		// The ruin's camera turns taps on reward points into the game's clicks.
		explore.exploreCamera.gameObject.AddComponent<ExploreCameraController>();
		Make<BackgroundController>("BackgroundController");
		DotManager dots = Make<DotManager>("DotManager");
		foreach (FieldInfo field in typeof(DotManager).GetFields().Where(f => f.FieldType == typeof(List<Transform>)))
			field.SetValue(dots, Points(field.Name, dots.transform, 4));
		foreach (string group in new[] { "Animal/S", "Animal/E", "Animal/LineA", "Animal/LineB", "Animal/LineC", "Animal/LineD", "Meeting",
			"CompleteGame", "AWildAnimalEscapePos", "PYA", "PYB", "AWildAnimalPos", "BWildAnimalPos" })
			Points("Point", dots.transform.Find(group), 5);

		CollisionModeManager collision = Make<CollisionModeManager>("CollisionModeManager");
		List<Transform> mapPoints = Points("MP_Point", collision.mapManager.transform, 8);
		collision.mapManager.pointList = mapPoints.Select(p => p.gameObject.AddComponent<MapPoint>()).ToList();
		foreach (var (id, type) in sceneDesks)
		{
			GameObject go = Host.CreatePlaceholder("SO_" + id);
			go.transform.SetParent(collision.SceneDeskParent);
			go.transform.position = new Vector3(id % 10 * 2 - 8, 0, id / 100 - 3);
			// The collider that takes its taps (the guide and the open panels turn it off).
			go.AddComponent<BoxCollider>();
			Desk desk = (Desk)go.AddComponent(type);
			desk.deskId = id;
			desk.globalId = id;
			// The icebox, the medicine box and the woodpile show what they keep (CameraController's feed desks).
			desk.isShowInventory = id >= 506;
		}
		// The scene's fun spots: trees, the graves shown one per fallen companion, the helper robot's post.
		Transform fun = collision.transform.Find("SceneFun");
		for (int i = 1; i <= 3; i++)
			effects.treeList.Add(Make<TreeActionController>("SF_Tree_" + i, fun));
		for (int i = 1; i <= 6; i++)
			effects.graveList.Add(Make<BoxCollider>("SF_Grave_" + i, fun).gameObject);
		Make<BoxCollider>("SF_AvpHelp", fun);
		Make<SceneController>("SceneController");

		GameObject ingameCam = Host.CreatePlaceholder("InGameCamera");
		ingameCam.tag = "MainCamera";
		ingameCam.transform.SetParent(Host.CreatePlaceholder("CameraRig").transform);
		ingameCam.AddComponent<Camera>();
		ingameCam.AddComponent<CameraController>();
		// The manager's Awake takes its cameras, so they are wired before it wakes.
		GameObject cameraManager = Host.CreatePlaceholder("CameraManager");
		cameraManager.SetActive(false);
		CameraManager cameras = cameraManager.AddComponent<CameraManager>();
		cameras.GO_ingameCam = ingameCam;
		cameras.GO_exploreCam = explore.exploreCamera.gameObject;
		cameraManager.SetActive(true);

		Transform uiRoot = Host.CreatePlaceholder("UI Root").transform;
		Camera uiCamera = Make<Camera>("UICamera", uiRoot);
		uiCamera.orthographicSize = 1;
		uiCamera.gameObject.AddComponent<UICamera>();
		Make<HintWidget>("HintWidget", uiRoot);
		MainUI mainUI = Make<MainUI>("MainUI", uiRoot);
		HomePageView home = Make<HomePageView>("HomePageView", uiRoot);
		mainUI.homePageView = home;
		// Start hides while it can't be used; it, the settings and the inventory button are greyed by the guide.
		Wire(home.startBtn, home, "OnClickStartGame");
		Wire(home.transform.Find("Left Buttons/GameSet").gameObject, home, "OnClickSet");
		Wire(home.transform.Find("Left Buttons/Inventory").gameObject, home, "OnClickInventor");
		ExploreRecView rec = Make<ExploreRecView>("ExploreRecView", uiRoot);
		mainUI.exploreRecView = rec;
		// The bag's slide tells the view when it is done.
		rec.bagTween.onFinished.Add(new EventDelegate(rec, "BagTweenFinished"));
		// Its two choice labels sit on the buttons it shows and hides.
		foreach (UILabel label in new[] { rec.lblLeftBtn, rec.lblRightBtn })
		{
			Transform button = Host.CreatePlaceholder(label.name.Replace("lbl", "")).transform;
			button.SetParent(rec.transform);
			label.transform.SetParent(button);
			Wire(button.gameObject, rec, label == rec.lblLeftBtn ? "OnClickLeftBtn" : "OnClickRightBtn");
		}
		// The escape shows while a fight offers it, the bag's close buttons while it is open (the chest has its
		// own; both off while it is closed), and the bag button is greyed while the bag slides.
		Wire(rec.excapeBtn, rec, "OnClickEscapeBtn");
		foreach (GameObject close in new[] { rec.closeBagButton, rec.exploreBagCloseBagButton })
		{
			close.SetActive(false);
			Wire(close, rec, "CloseBag");
		}
		Transform bagButton = Host.CreatePlaceholder("BagBtn").transform;
		bagButton.SetParent(rec.transform);
		rec.bagBtn.transform.SetParent(bagButton);
		Wire(bagButton.gameObject, rec, "OnClickBagBtn");
		// The guide's helper icon steps aside beside the guide panel, which hides between guides.
		mainUI.guide.animtor = Make<StateChangeAnimatorController>("GuideAnimator", uiRoot);
		// The wild animal's escape button is hidden until a fight arms it, the guide's skip until the guide
		// offers it.
		mainUI.escapeBtn.gameObject.SetActive(false);
		Wire(mainUI.escapeBtn.gameObject, mainUI.escapeBtn, "OnClickEscapeBtn");
		mainUI.skip.SetActive(false);
		Wire(mainUI.skip, mainUI, "OnClickSkip");
		// The death mask, hidden until a character collapses, takes every touch over the UI while it shows, as
		// the start mask's collider does.
		mainUI.DeathMask.SetActive(false);
		mainUI.DeathMask.AddComponent<BoxCollider>();

		Make<GameManager>("GameManager");
	}

	// The line's own collider is on only while it offers no choice, so a tap on it goes on only then.
	class LineTap : MonoBehaviour
	{
		public CharaDialogView line;

		void LateUpdate()
		{
			GetComponent<BoxCollider>().enabled = !line.confirmBtn.activeSelf && !line.cancelBtn.activeSelf;
		}
	}

	// A button of the scene: its collider (the one it has, or one given) takes the taps, greyed off, and its
	// click calls the handler.
	static void Wire(GameObject button, MonoBehaviour view, string handler)
	{
		if (button.GetComponentsInChildren<BoxCollider>(true).Length == 0)
			button.AddComponent<BoxCollider>();
		button.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(view, handler));
	}

	// Blank points named NAME_1 .. NAME_n under parent, a step apart.
	static List<Transform> Points(string name, Transform parent, int n)
	{
		var points = new List<Transform>();
		for (int i = 1; i <= n; i++)
		{
			Transform point = Host.CreatePlaceholder(name + "_" + i).transform;
			point.SetParent(parent);
			point.position = new Vector3(i * 2 - n - 1, 0, parent.name.Length % 5 - 3);
			points.Add(point);
		}
		return points;
	}

	/// <summary>Runs one typed command and says what happened.</summary>
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		try
		{
			switch (words[0])
			{
				case "call": return Call(words[1], words.Skip(2).ToArray());
				case "tap":
					string why = Reach(words[1], out GameObject tapped);
					if (why != null) return why;
					Host.Tap(tapped);
					return "tapped " + words[1];
				case "drag":
					why = Reach(words[2], out GameObject target);
					why = Reach(words[1], out GameObject item) ?? why;
					if (why != null) return why;
					Host.Drag(item, target);
					return "dragged " + words[1] + " to " + words[2];
				case "key":
					Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
					return "pressed " + words[1];
				case "wait":
					Host.RunSeconds(float.Parse(words[1]));
					return "waited " + words[1] + " s";
				case "hold":
					why = Reach(words[1], out GameObject held);
					if (why != null) return why;
					Host.Hold(held, float.Parse(words[2]));
					return "held " + words[1] + " for " + words[2] + " s";
				case "pause":
				case "resume":
					Host.Pause(words[0] == "pause");
					return words[0] == "pause" ? "paused" : "resumed";
				case "pan":
					// One finger from the screen's centre, moved by DX, DY pixels.
					Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
					Host.TouchMove(centre, centre + new Vector2(float.Parse(words[1]), float.Parse(words[2])));
					return "panned " + words[1] + " " + words[2];
				case "pinch":
					Host.Pinch(float.Parse(words[1]), float.Parse(words[2]));
					return "pinched " + words[1] + " to " + words[2];
				case "slide":
					why = Reach(words[1], out GameObject slider);
					if (why != null) return why;
					if (!slider.GetComponentsInChildren<UISlider>().Any(s => s.gameObject == slider)) return words[1] + " is not a slider";
					Host.Slide(slider, float.Parse(words[2]));
					return "slid " + words[1] + " to " + words[2];
				case "screen": return Screen();
				default: return "unknown command: " + words[0];
			}
		}
		catch (Exception e)
		{
			return "cannot run '" + line.Trim() + "': " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
		}
	}

	static string Call(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		if (dot < 0) return "call takes Type.Method";
		Type type = typeof(GameManager).Assembly.GetType(target.Substring(0, dot));
		UnityEngine.Object live = type == null || !type.IsSubclassOf(typeof(UnityEngine.Object)) ? null
			: (UnityEngine.Object)typeof(UnityEngine.Object).GetMethod("FindObjectOfType").MakeGenericMethod(type).Invoke(null, null);
		if (live == null) return "no live object of type " + target.Substring(0, dot);
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
			.FirstOrDefault(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
		if (method == null) return "no method " + target + " taking " + args.Length + " arguments";
		ParameterInfo[] pars = method.GetParameters();
		object[] values = pars.Select((p, i) => i >= args.Length ? p.DefaultValue
			: p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i], true)
			: Convert.ChangeType(args[i], p.ParameterType)).ToArray();
		// A handler that a button is wired to runs through that button (one a finger can touch first): a tap on it,
		// refused as that tap is.
		GameObject button = ((Component)live).transform.root.GetComponentsInChildren<UIEventTrigger>(true)
			.Where(t => t.onClick.Contains(new EventDelegate((MonoBehaviour)live, method.Name)))
			.Select(t => t.gameObject).OrderBy(b => Untouchable(b) != null).ThenBy(b => !b.activeInHierarchy).FirstOrDefault();
		bool onUI = ((Component)live).transform.root.name == "UI Root";
		string why = button != null ? Untouchable(button) : onUI && Masked() ? "a mask covers the screen" : null;
		if (why != null) return "refused " + target + ": " + why;
		if (button != null)
		{
			Host.Tap(button);
			return "called " + target + " (a tap on " + button.name + ")";
		}
		object result = null;
		// The button's tap is a touch on the screen too, which the scene camera sees (and lets pass); the
		// handler runs as that touch comes up, in the frame where the camera sees it end.
		GameObject root = Host.Find("UI Root");
		if (root != null) Host.Tap(root, () => result = method.Invoke(live, values));
		else { result = method.Invoke(live, values); Host.RunFrames(1); }
		return "called " + target + (method.ReturnType == typeof(void) ? "" : " = " + result);
	}

	/// <summary>Active, and in no widget or panel faded out (alpha 0): NGUI neither draws nor touches it.</summary>
	static bool Shows(GameObject go)
	{
		for (UIRect r = go.GetComponentInParent<UIRect>(); r != null; r = r.transform.parent == null ? null : r.transform.parent.GetComponentInParent<UIRect>())
			if (r.alpha <= 0f) return false;
		return go.activeInHierarchy;
	}

	// The n-th (NAME#n) object of a name that a finger can touch, in the scene's order; else why there is none.
	static string Reach(string spec, out GameObject go)
	{
		string name = spec.Split('#')[0];
		int n = name == spec ? 1 : int.Parse(spec.Substring(name.Length + 1));
		List<GameObject> named = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToList();
		List<GameObject> touchable = named.Where(g => Untouchable(g) == null).ToList();
		go = touchable.ElementAtOrDefault(n - 1);
		if (go != null) return null;
		return named.Count == 0 ? "no showing object named " + name
			: Untouchable(named[Math.Min(n, named.Count) - 1]) ?? "only " + touchable.Count + " " + name + " can be touched";
	}

	/// <summary>Why a finger cannot touch the object, or null. It must show (active, not faded out) and have a
	/// collider on (one with none stands for art that had one), as Physics.Raycast and NGUI find it; on the UI,
	/// no mask may cover it.</summary>
	public static string Untouchable(GameObject go)
	{
		if (!Shows(go)) return go.name + " is not showing";
		Collider[] colliders = go.GetComponentsInChildren<Collider>().Where(c => c.gameObject == go).ToArray();
		if (colliders.Length > 0 && colliders.All(c => !c.enabled)) return go.name + " is greyed (its colliders are off)";
		if (go.transform.root.name == "UI Root" && Masked()) return "a mask covers " + go.name;
		return null;
	}

	// Whether a mask lies over the whole UI: the start mask's collider or the death mask, while on.
	static bool Masked()
	{
		return MainUI.instance != null && new Collider[] { MainUI.instance.maskBox, MainUI.instance.DeathMask.GetComponent<BoxCollider>() }
			.Any(c => c.enabled && c.gameObject.activeInHierarchy);
	}

	/// <summary>The views that are showing, with the text of their labels and the value of their sliders that show;
	/// the hint, the characters' speech bubbles and the scene camera's position and zoom.</summary>
	static string Screen()
	{
		var lines = new List<string>();
		foreach (UIView view in UnityEngine.Object.FindObjectsOfType<UIView>().Where(v => v.gameObject.activeInHierarchy && v.isShowing))
		{
			lines.Add(view.GetType().Name + ":");
			// In the order they show: top to bottom, then left to right (the views place reused rows anywhere in the tree).
			foreach (UILabel label in view.GetComponentsInChildren<UILabel>().Where(l => Shows(l.gameObject) && !string.IsNullOrEmpty(l.text))
				.OrderByDescending(l => l.transform.position.y).ThenBy(l => l.transform.position.x))
				lines.Add("  " + label.name + ": " + label.text);
			foreach (UISlider slider in view.GetComponentsInChildren<UISlider>().Where(s => Shows(s.gameObject)))
				lines.Add("  " + slider.name + ": " + slider.value.ToString("0.##"));
		}
		if (HintWidget.instance != null)
			foreach (UILabel label in HintWidget.instance.GetComponentsInChildren<UILabel>().Where(l => Shows(l.gameObject) && !string.IsNullOrEmpty(l.text)))
				lines.Add("hint: " + label.text);
		foreach (BubbleWidget bubble in UnityEngine.Object.FindObjectsOfType<BubbleWidget>().Where(b => Shows(b.lblText.gameObject)))
			lines.Add("bubble " + (string.IsNullOrEmpty(bubble.fairy.name) ? bubble.fairy.fairyActionController.name : bubble.fairy.name) + ": " + bubble.lblText.text);
		CameraController cam = CameraController.instance;
		if (cam != null && cam.gameObject.activeInHierarchy)
			lines.Add(string.Format("camera: x {0:0.#}, y {1:0.#}, zoom {2:0.#}", cam.transform.localPosition.x, cam.transform.localPosition.y, cam.currentDistance));
		return lines.Count == 0 ? "no view is showing" : string.Join("\n", lines);
	}
}
