/*
 * Base class for screens. ShowHandles and HideHandles run the virtual hooks, lock the camera for
 * mask views, then call Show or Hide. Show plays the show tweens and reports done after the
 * longest one plus 0.1 s. Hide can reverse those tweens and turns the object off after the longest
 * one. isTweening stops button press scaling and makes CanClick false.
 */
using UnityEngine;
using System.Collections;

public class UIView : MonoBehaviour
{
	public bool isShowing;
	public bool isTweening;
	public bool isMaskView;
	public bool keepOnScreenIfOtherUiOpen;
	public UITweener[] tweensOnShow;
	public bool reverseTweenOnHide;
	private float scaleV = 1.3f;

	public void ShowHandles(object obj = null)
	{
		OnWillShow();
		if(isMaskView)
			CameraController.isLock = isMaskView;
		Show();
	}

	public void HideHandles()
	{
		OnWillHide();
		if(isMaskView)
			CameraController.isLock = !isMaskView;
		Hide();
	}

	public void Show()
	{
		// A hide still waiting to finish would turn the view off again.
		StopCoroutine("DelayHide");
		isShowing = true;
		gameObject.SetActive(true);
		float maxTime = 0;
		foreach(var tween in tweensOnShow)
		{
			tween.PlayForward();
			// Tweens of 0.3 s with a 0.1 s delay and of 0.5 s give 0.5, so the view reports done
			// at 0.6 s.
			maxTime = Mathf.Max(maxTime, tween.duration + tween.delay);
		}
		StartCoroutine(DelayShow(maxTime + 0.1f));
	}

	public void Hide()
	{
		// An object that is already inactive is not hidden again.
		if(!gameObject.activeSelf)
			return;
		float maxTime = 0;
		if(reverseTweenOnHide)
		{
			foreach(var tween in tweensOnShow)
			{
				tween.PlayReverse();
				maxTime = Mathf.Max(maxTime, tween.duration + tween.delay);
			}
		}
		// Started by name so that Show can stop it by that same name.
		StartCoroutine("DelayHide", maxTime);
	}

	public virtual void OnShowSetup(params object[] obj)
	{
	}

	public virtual void OnHideSetup(params object[] obj)
	{
	}

	public virtual void OnBackPressed()
	{
	}

	public virtual void OnPause()
	{
	}

	public virtual void OnResume()
	{
	}

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnWillShow()
	{
		isTweening = true;
		// The explore camera's depth is 15 for the home page and 5 for every other view.
		if(this is HomePageView)
			CameraManager.instance.exploreCamera.depth = 15;
		else
			CameraManager.instance.exploreCamera.depth = 5;
	}

	protected virtual void OnShowDone()
	{
		isTweening = false;
	}

	protected virtual void OnWillHide()
	{
		isTweening = true;
	}

	protected virtual void OnHideDone()
	{
		isTweening = false;
	}

	public T ParseParams<T>(object[] obj, int index, T defaultValue = default(T))
	{
		// Returns the default value when the index is past the end; the cast throws when the
		// stored value is of another type.
		if(index >= obj.Length)
			return defaultValue;
		return (T)obj[index];
	}

	IEnumerator DelayShow(float delay)
	{
		yield return new WaitForSeconds(delay);
		Invoke("OnShowDone", 0);
	}

	IEnumerator DelayHide(float delay)
	{
		yield return new WaitForSeconds(delay);
		Invoke("OnHideDone", 0);
		gameObject.SetActive(false);
		isShowing = false;
	}

	public void ButtonOnPress(GameObject obj)
	{
		if(isTweening)
			return;
		obj.transform.localScale = new Vector3(scaleV, scaleV, scaleV);
	}

	public void ButtonOnRelease(GameObject obj)
	{
		if(isTweening)
			return;
		obj.transform.localScale = Vector3.one;
	}

	public bool CanClick
	{
		get
		{
			return !isTweening && isShowing;
		}
	}

	public virtual void RefreshLanguage()
	{
		RefreshLanguage(gameObject);
	}

	public static void RefreshLanguage(GameObject obj)
	{
		// The true argument includes inactive children, so hidden labels are refreshed too.
		var labels = obj.GetComponentsInChildren<UILabel>(true);
		foreach(var label in labels)
		{
			var language = label.GetComponent<Language>();
			if(language != null)
				language.RefreshLanguage();
		}
	}

	void Awake()
	{
		// Texts are refreshed before the subclass hook runs.
		RefreshLanguage();
		OnAwake();
	}
}
