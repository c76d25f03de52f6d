/*
 * Drives a group of particle systems as one effect. Play activates the object and starts every
 * listed system, Stop halts them and hides the object, and Pause freezes them in place. isPlaying
 * records which of these ran last. Helpers set scale and sorting order across the list, and Clear
 * destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectsController : MonoBehaviour
{
    //特效对象集合
    public List<ParticleSystem> partics;

    public bool isPlaying
    {
        get; private set;
    }

    [ContextMenu("Play")]
    //播放特效
    public virtual void Play()
    {
        this.gameObject.SetActive(true);
        foreach (ParticleSystem par in partics)
        {
            par.Play(true);
        }
        isPlaying = true;
    }

    /// <summary>
    /// 停止特效
    /// </summary>
    [ContextMenu("Stop")]
    public virtual void Stop()
    {
        foreach (ParticleSystem par in partics)
        {
            par.Stop(true);
        }
        isPlaying = false;
        this.gameObject.SetActive(false);

    }

    public void Pause()
    {
        isPlaying = false;
        foreach (ParticleSystem par in partics)
        {
            par.Pause(true);
        }
    }

    public void Clear()
    {
        // The list is emptied before the object is destroyed, so later calls on this component
        // loop over nothing.
        partics.Clear();
        Destroy(this.gameObject);
    }

    public void SetEffectSize(float size=1)
    {
        foreach (ParticleSystem par in partics)
        {
            // GetComponentInChildren<Transform> returns the system's own transform, so the loop
            // scales its direct children and not the system itself.
            Transform transforms = par.transform.GetComponentInChildren<Transform>();
            foreach (Transform item in transforms)
            {
                item.localScale = new Vector3(size, size, size);
            }
        }
    }

    public void SetEffectSort(int sort=0)
    {
        foreach (ParticleSystem par in partics)
        {
            par.GetComponent<Renderer>().sortingOrder = sort;
        }
    }
}
