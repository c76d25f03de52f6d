/*
 * Singleton that keeps one UIView per type, loads it from Prefab/UI/View on first request and
 * caches it. Show hides the current view unless the new view is allowed to stay on screen. It
 * makes the new view current unless its type is an overlay type, and it puts a BlackMaskView
 * behind most views. Dialog types are recorded so Escape reaches them before the current view.
 * Pause, day, reset and language events are forwarded to every cached view.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIController : MonoBehaviour
{
	private static UIController _instance;
	/// <summary>
	/// Creates a host object with the component on first access when none exists.
	/// </summary>
	public static UIController instance
	{
		get
		{
			if (_instance == null)
			{
				var controllerObject = new GameObject("[UIController]");
				_instance = controllerObject.AddComponent<UIController>();
			}
			return _instance;
		}
	}
	
	 UIView backPressFirstView;
	 /// <summary>
	 /// While one of these is shown, Escape goes to it first; Show sets it and Hide&lt;T&gt; clears
	 /// it.
	 /// </summary>
	 List <Type> backPressFirstViewRule = new List<Type> {
		typeof(CharaDialogView),
		typeof(PublicDialogView),
		typeof(ShowClueView),
	};
	public UIView currentView { get ; private set ;}
	Dictionary<Type,UIView> loadedViews = new Dictionary<Type, UIView >  ();
	/// <summary>
	/// These views are shown without becoming currentView, so they lie over it and leave it in
	/// place.
	/// </summary>
	List <Type> exclusiveViews = new List<Type> {
		typeof(PublicDialogView),
		typeof(CharaDialogView),
		typeof(BlackMaskView),
		typeof(LoadingView),
		typeof(ShowClueView),
	};

	void Update()
	{
		// Escape is ignored while the settings mask, the guide or a loading view is showing.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if(MainUI.isSettingMask)
				return;
			if(GameManager.isGuideState)
				return;
			if(instance.GetUI<LoadingView>() != null && instance.GetUI<LoadingView>().isShowing)
				return;

			if(backPressFirstView != null)
				backPressFirstView.OnBackPressed();
			else if(currentView != null && currentView.isShowing)
				currentView.OnBackPressed();
		}
	}

	void OnApplicationPause(bool paused) 
	{
		foreach(UIView view in loadedViews.Values)
		{
			if(paused)
				view.OnPause();
			else
				view.OnResume();
		}
	}
	
	public void Init()
	{
		// Clearing first lets Init run again, since Dictionary.Add throws on a key that is already
		// present. The two views that already exist under MainUI are registered directly; the rest
		// are loaded and hidden at once.
		loadedViews.Clear ();
		loadedViews.Add(typeof(HomePageView), MainUI.instance.homePageView);

		loadedViews.Add(typeof(ExploreRecView), MainUI.instance.exploreRecView);

		LoadUI<DeskCreateView> ().Hide ();
		LoadUI<MapView> ().Hide ();
		LoadUI<NoteBookView> ().Hide ();
		LoadUI<InventoryView> ().Hide ();
		LoadUI<PublicDialogView> ().Hide ();
		LoadUI<BlackMaskView> ().Hide ();
		LoadUI<MainMenuView> ().Hide ();
	}
	
	public void Show<T>(params object[] viewData) where T :UIView
	{
		Watchdog.Log ("UIController", "Show<" + typeof(T).Name + ">()");

		var view = LoadUI<T> ();
		if(backPressFirstViewRule.Contains(typeof(T)))
		{
			backPressFirstView = view;
		}

		// The home page always replaces the current view, even when it is marked to stay on
		// screen.
		if(!view.keepOnScreenIfOtherUiOpen || view is HomePageView)
		{
			if (view != currentView)
			{
				HideCurrentView ();
				if(view is HomePageView)
				{
					Hide<BlackMaskView>(0.1f);
				}
			}
		}

		
		view.OnShowSetup (viewData);	
		view.ShowHandles ();

		if(!exclusiveViews.Contains(view.GetType()))
		{
			currentView = view;
			if(currentView is HomePageView)
			{
				// Scene desks are turned on 0.1 s later through a timer named ShowUI, which Hide
				// stops when the home page is current.
				Timer.RunTimer(currentView.gameObject, ()=>{
					if(!GameManager.isGuideState)
						CollisionModeManager.instance.ChangeSceneDeskActiveState(true);
				}, 0.1f, string.Empty, "ShowUI");
			}else
				CollisionModeManager.instance.ChangeSceneDeskActiveState(false);
		}

		// Any view not in this list gets a mask with parameters 0.55, 0.1 and NORMAL.
		// BlackMaskView is on the list, so showing the mask does not call Show again.
		if(!(view is HomePageView) && !(view is BlackMaskView) && !(view is MainMenuView) && !(view is NoteBookView)
		   && !(view is ExploreRecView) && !(view is PublicDialogView) && !(view is LoadingView)
		   && !(view is DieView)
		   && !(view is ShuttleView)
		    && !(view is CharaDialogView)
		   && !(view is ShowClueView))
			Show<BlackMaskView>(0.55f, 0.1f, BlackMaskView.DepthMode.NORMAL);
	}
	
	public void Hide<T>(params object[] viewData) where T :UIView
	{
		Watchdog.Log ("UIController", "Hide<" + typeof(T).Name + ">()");
		// Does nothing for a type that was never loaded, and leaves currentView as it is.
		UIView view = GetUI<T> ();

		if(backPressFirstViewRule.Contains(typeof(T)))
		{
			backPressFirstView = null;
		}

		if (view != null)
		{
			view.OnHideSetup (viewData);
			view.HideHandles ();
			// Checks the current view, not the view being hidden.
			if(currentView is HomePageView)
				Timer.Stop(view.gameObject, "ShowUI");
		}
	}

	 void Hide(UIView view, params object[] viewData)
	{
		Watchdog.Log ("UIController", "Hide(" + view.GetType().Name + ")");
		if (view != null)
		{
			view.OnHideSetup (viewData);
			view.HideHandles ();
			if(currentView is HomePageView)
				Timer.Stop(view.gameObject, "ShowUI");
		}
	}

	 void HideCurrentView()
	{
		Watchdog.Log ("UIController", "HideCurrentView()");
		if (currentView != null)
			Watchdog.Log ("UIController", "HideCurrentView(" + currentView.GetType().Name + ")");

		if (currentView == null)
		return;

		Hide(currentView);
		currentView = null;
	}

	/// <summary>
	/// Returns null for a type that has not been cached.
	/// </summary>
	public T GetUI<T>() where T : UIView
	{
		Type type = typeof(T);
		if (loadedViews.ContainsKey (type))
			return loadedViews [type] as T;
		else
			return null; 
	}
	 T LoadUI<T>() where T : UIView
	{
		T view = GetUI<T>();
		if (view == null)
		{
			// A new view is put under MainUI at the origin with unit scale.
			var obj = ResourcesManager.LoadGameObject(GetUIViewPath<T>());
			obj.transform.parent = MainUI.instance.transform;
			obj.transform.localPosition = new Vector3(0, 0, 0);
			obj.transform.localScale = new Vector3(1,1,1);
			
			view = obj.GetComponent<T>();

            // Init registers ExploreRecView ahead of time, so that entry is removed here before
            // the loaded one is added.
            if (view.GetType() == typeof(ExploreRecView))
                loadedViews.Remove(view.GetType());
			
			// A failing Add is caught and only logged, and the loaded view is still returned.
			try
			{
				loadedViews.Add(typeof(T), view);
			}catch{
				Debug.Log("view " + view.GetType());
			}
		}
		return view;
	}
	
	 void UnloadUI<T>() where T : UIView
	{
		UIView view = GetUI<T>();
		if (view != null)
		{
			UnityEngine.Object.Destroy(view.gameObject);
			loadedViews.Remove (typeof(T));
		}
	}

	string GetUIViewPath<T>() where T : UIView
	{
		// typeof(T) is formatted by its type name, which gives the prefab path under
		// Prefab/UI/View.
		return string.Format ("Prefab/UI/View/{0}", typeof(T));
	}

	public void EndDayAction()
	{
		foreach(var view in loadedViews.Values)
		{
			// Only views that implement the interface are told; the others are skipped.
			if(view is IDayActionStateInterface)
				((IDayActionStateInterface)view).OnEndDayAction();
		}
	}

	public void StartDayAction()
	{
		foreach(var view in loadedViews.Values)
		{
			if(view is IDayActionStateInterface)
				((IDayActionStateInterface)view).OnStartDayAction();
		}
	}

	public void Clear () {
		foreach (var view in loadedViews.Values) {
			if(view is ClearInterface)
				((ClearInterface)view).ResetView();
		}
	}

	public void ResetLanguage()
	{
		foreach (var view in loadedViews.Values) {
			view.RefreshLanguage();
		}
	}

	public void OnStartNight() 
	{
		// Requires HomePageView to be cached, because GetUI returns null otherwise.
		GetUI<HomePageView>().EndFeed();
		Hide<NoteView>();
		Hide<CharaDialogView>();
	}
}
