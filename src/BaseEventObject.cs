/*
 * Shared base for clickable scene event objects. SetLogic links the object to its DayLogicEvent,
 * which also supplies data. OnEvent drops events when the object is inactive, or when obj is a
 * GameObject other than this one. On ClickSceneObj with isEvent set, it lowers clickLife and calls
 * ExcuteHandle, which subclasses override. HideObj fades every material's "_Alpha" from 1 to 0.
 * The CreatEffect methods load an effect prefab by id, parent it at local origin with unit scale,
 * and keep its EffectsController in effect.
 */
using UnityEngine;
using System;

public class BaseEventObject : BaseObject
{
    /// <summary>
    /// Null until one of the CreatEffect methods has run; subclasses call effect.Play without
    /// checking.
    /// </summary>
    [HideInInspector]
    public EffectsController effect;
    /// <summary>
    /// The new modifier hides a render member inherited from BaseObject; code in this class reads
    /// this field.
    /// </summary>
    public new Renderer render;   

    /// <summary>
    /// Must be assigned through SetLogic before data, HideObj callers or handlers that call logic
    /// are used.
    /// </summary>
    public DayLogicEvent logic;

    /// <summary>
    /// 对应数据配置
    /// </summary>
    /// <value>The data.</value>
    public BaseEventData data { get { return logic.data; } }

    public void SetLogic(DayLogicEvent logic)
    {
        this.logic = logic;
    }

    /// <summary>
    /// Tweens from 1 to 0 over tm seconds, writing each value to "_Alpha" on each material in
    /// render.materials. It does not deactivate the object itself; action, if given, runs in the
    /// completion callback.
    /// </summary>
    public void HideObj(float tm = 0.2f, Action action = null)
    {
        TweenCenter.ValueTo(gameObject, 1f, 0f, tm, 0f, (ob) =>
        {
            float alpha = (float)ob;
            foreach (Material m in render.materials)
            {
                m.SetFloat("_Alpha", alpha);
            }
        }, (ob) => { if (action != null) { action(); } });
    }

    public virtual void CreatEffect(int id)
    {
        // Example: id 10016 loads "Prefab/Effect/10016Effect".
        var go = ResourcesManager.LoadGameObject(string.Format("Prefab/Effect/{0}Effect", id.ToString()));
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        effect = go.GetComponent<EffectsController>();
    }

    public virtual void CreatEffectWithSeason(int id)
    {
        // The season suffix is concatenated into the format string before formatting, so id 10030
        // gives "Prefab/Effect/10030Effect" followed by the GetSeasonTrail text.
        var go = ResourcesManager.LoadGameObject(string.Format("Prefab/Effect/{0}Effect" + SceneStyleController.GetSeasonTrail()  , id.ToString()));

        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        effect = go.GetComponent<EffectsController>();
    }

    public override void OnEvent(EventEnum e, Character character = null, object obj = null)
    {
        // A non-GameObject obj passes this filter, so only events aimed at a different GameObject
        // are rejected here.
        if (!isActive() || (obj is GameObject && (GameObject)obj != gameObject)) return;

        if (e == EventEnum.ClickSceneObj && isEvent)
        {

            // The decrement happens before ExcuteHandle, so handlers see the life that remains
            // after this click.
            clickLife--;
            Watchdog.Log("________________", "Click Scene Event Object" + "\tLife:" + clickLife);

            ExcuteHandle(obj);
        }
    }

    public void Clear()
    {
        DestoryObject();
    }

    /// <summary>
    /// Uses logic.id as the prefab id, and unlike the public overloads it skips everything when
    /// loading returns null.
    /// </summary>
    void CreatEffect()
    {
        var go = ResourcesManager.LoadGameObject(string.Format("Prefab/Effect/{0}Effect", logic.id.ToString()));
        if (go != null)
        {
            effect = go.GetComponent<EffectsController>();
            effect.transform.parent = transform;
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.zero;
        }
    }
}
