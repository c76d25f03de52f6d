/*
 * Controls a desk's ruin visuals. It switches between the ruin model and the outline renderers,
 * plays the ruin, build and dismantle effects, and removes the model and effects once the ruin is
 * finished. Objects named SO_201, SO_202 and SO_209 keep their ruins through Clear, RemoveSelf and
 * RemoveRuinsEffect. Every effect call checks its controller for null first, so once an effect has
 * been removed, calls to it do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ruins : MonoBehaviour
{
    public List<Renderer> outlineRenderer;

    public GameObject RuinsObj;

    public EffectsController RuinsEffectCon;
    public EffectsController RuinsJZEffectCon;
    public EffectsController DismatleEffectCon;

    //打开遗迹
    public void ShowRuins()
    {
        // Ruin state: the outline renderers are turned off and the ruin model is shown in their
        // place.
        if (outlineRenderer != null)
        {
            foreach (var item in outlineRenderer)
            {
                item.enabled = false;
            }
        }
        // A reset's Clear may have removed the model already.
        if (RuinsObj != null)
        {
            RuinsObj.SetActive(true);
        }
    }

    //关闭遗迹
    public void HideRuins()
    {
        // Reverses ShowRuins. Missing renderer entries are logged instead of throwing, and the
        // model is deactivated only inside this branch.
        if (outlineRenderer != null)
        {
            foreach (var item in outlineRenderer)
            {
                if (item != null)
                {
                    item.enabled = true;
                }
                else
                {
                    Debug.Log(gameObject.name + "\t can't find Render");
                }
            }
            if (RuinsObj != null)
            {
                RuinsObj.SetActive(false);
            }
        }
    }

    // 播放遗迹特效
    public void PlayEffect()
    {
        if (RuinsEffectCon != null)
        {
            RuinsEffectCon.Play();
        }
    }

    // 停止遗迹特效
    public void StopEffect()
    {
        if (RuinsEffectCon != null)
        {
            RuinsEffectCon.Stop();
        }
    }

    // 暂停遗迹特效
    public void PauseEffect()
    {
        if (RuinsEffectCon != null)
        {
            RuinsEffectCon.Pause();
        }
    }

    // 播放修建特效
    public void PlayJZEffect(float size = 1)
    {
        if (RuinsJZEffectCon != null)
        {
            // The size is applied before playing so the effect starts at that scale.
            RuinsJZEffectCon.SetEffectSize(size);
            RuinsJZEffectCon.Play();
        }
    }

    //点击播放分解特效
    public void PlayDisEffect(float size = 1)
    {
        if (DismatleEffectCon != null)
        {
            DismatleEffectCon.SetEffectSize(size);
            DismatleEffectCon.Play();
        }
    }

    // 停止修建特效
    public void StopJZEffect()
    {
        if (RuinsJZEffectCon != null)
        {
            RuinsJZEffectCon.Stop();
        }
    }

    /// <summary>
    /// 遗迹完成，隐藏遗迹物模
    /// </summary>
    public void HideRuinsAndModel()
    {
        // RuinsObj must be set here. The mesh is hidden at once, and the object is deactivated
        // after Timer.RunTimer's delay of 1.
        MeshRenderer meshRenderer = RuinsObj.transform.GetComponentInChildren<MeshRenderer>();
        if (meshRenderer != null)
        {
            meshRenderer.enabled = false;
        }
        Timer.RunTimer(() =>
        {
            // The model may have been destroyed by RemoveSelf before the timer fires.
            if (RuinsObj != null)
            {
                RuinsObj.SetActive(false);
            }

        }, 1);
    }

    //移除遗迹的场景特效
    public void RemoveRuinsEffect()
    {
        // These three named objects keep their ruin effect.
        if (gameObject.name.Equals("SO_201") || gameObject.name.Equals("SO_202") || gameObject.name.Equals("SO_209"))
        {
            return;
        }
        else if (RuinsEffectCon != null)
        {
            Destroy(RuinsEffectCon.gameObject);
            RuinsEffectCon = null;
        }
    }

    //遗迹完成，移除遗迹物模
    public void RemoveSelf()
    {
        if (gameObject.name.Equals("SO_201") || gameObject.name.Equals("SO_202") || gameObject.name.Equals("SO_209"))
        {
            return;
        }
        else if (RuinsObj != null)
        {
            Destroy(RuinsObj);
            // The build effect is destroyed together with the model, so RuinsJZEffectCon must be
            // set whenever RuinsObj is. Clearing the fields turns later calls into no-ops.
            Destroy(RuinsJZEffectCon.gameObject);
            RuinsObj = null;
            RuinsJZEffectCon = null;
        }
    }

    /// <summary>
    /// Removes the effect first and then the model. The name guard here skips both for the three
    /// named objects.
    /// </summary>
    public void Clear()
    {
        if (gameObject.name.Equals("SO_201") || gameObject.name.Equals("SO_202") || gameObject.name.Equals("SO_209"))
        {
            return;
        }
        else
        {
            this.RemoveRuinsEffect();
            this.RemoveSelf();
        }
    }
}
