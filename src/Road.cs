/*
 * Draws a route by raising a UI sprite's fill in steps. Each value in StepsList is applied in
 * turn, with StepsTime seconds between steps. While it runs, the map view's road controller
 * reports isShowing. Starting or resetting a road first stops its running animation, so only one
 * animation per road runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 当前类用于进行两点之间路程移动动画
/// </summary>
[AddComponentMenu("Road")]
public class Road : MonoBehaviour
{
    /// <summary>
    /// Key under which RoadController stores this road.
    /// </summary>
    public int id;

    public bool isShowDone = false;

    /// <summary>
    /// 每一步路程百分比
    /// </summary>
    public List<float> StepsList = new List<float>();

    /// <summary>
    /// 移动一个百分比的持续时间
    /// </summary>
    public float StepsTime = 0.5f;

    private Coroutine showCoroutine;

    /// <summary>
    /// 需要进行UI变化的
    /// </summary>
    private UISprite _sprite;
    /// <summary>
    /// The UISprite on this object is fetched on first use and cached.
    /// </summary>
    private UISprite sprite
    {
        get
        {
            if (this._sprite == null)
            {
                this._sprite = this.transform.GetComponent<UISprite>();
            }
            return this._sprite;
        }
    }

    [ContextMenu("TestShowRaodFunc")]
    public void Test()
    {
        ShowRaod();
    }

    [ContextMenu("ResetToZero")]
    public void ResetToZero()
    {
        // The stopped coroutine never reaches its own clearing step, so the flag is cleared here.
        if (showCoroutine != null) StopCoroutine(showCoroutine);
        UIController.instance.GetUI<MapView>().roadController.isShowing = false;
        this.sprite.fillAmount = 0;
    }

    [ContextMenu("ResetToOne")]
    public void ResetToOne()
    {
        if (showCoroutine != null) StopCoroutine(showCoroutine);
        UIController.instance.GetUI<MapView>().roadController.isShowing = false;
        this.sprite.fillAmount = 1;
    }

    /// <summary>
    /// 进行路径移动
    /// </summary>
    public void ShowRaod()
    {
        if (showCoroutine != null) StopCoroutine(showCoroutine);
        UIController.instance.GetUI<MapView>().roadController.isShowing = false;
        showCoroutine = StartCoroutine(Start_IEn());
    }

    IEnumerator Start_IEn()
    {
        int count = StepsList.Count;
        int step = 0;
        while (step < count)
        {
            sprite.fillAmount = StepsList[step];
            step += 1;
            // For example, steps [0.3, 0.6, 1] with 0.5 s reach full fill at 1 s, and the flag
            // clears at 1.5 s. An empty list clears the flag at once.
            UIController.instance.GetUI<MapView>().roadController.isShowing = true;
            yield return new WaitForSeconds(StepsTime);
        }
        UIController.instance.GetUI<MapView>().roadController.isShowing = false;
    }
}
