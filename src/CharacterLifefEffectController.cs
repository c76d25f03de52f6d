/*
 * Keeps one EffectsController per Fairy.LivePara key in the dictionary and plays, pauses or stops
 * it on request. Init loads a prefab for each empty slot, parents it under the action controller
 * and stores its component. Calls for a slot whose prefab failed to load do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CharacterLifefEffectController {
  private Dictionary<Fairy.LivePara, EffectsController>  EffectDic = new Dictionary<Fairy.LivePara, EffectsController>{
    {Fairy.LivePara.hp, null},
    {Fairy.LivePara.hungry, null},
    {Fairy.LivePara.injury, null},
    {Fairy.LivePara.mood, null},
    {Fairy.LivePara.sick, null},
  };

  public void Init(CharacterActionController actionCon){
    List<Fairy.LivePara> Keys = new List<Fairy.LivePara>();
    // Empty keys are collected first because writing to EffectDic while enumerating its Keys can
    // invalidate the enumerator. Slots already filled are skipped, so a repeated Init does not
    // load duplicates.
    foreach(Fairy.LivePara type in EffectDic.Keys){
       if(EffectDic[type] == null){
         Keys.Add(type);
       }
    }

    foreach(Fairy.LivePara type in Keys){
      // For example, hp loads "Prefab/Effect/hpEffect".
      GameObject efObj = ResourcesManager.LoadGameObject(string.Format("Prefab/Effect/{0}Effect", type.ToString().ToLower()));
      if(efObj != null){
        efObj.transform.parent = actionCon.transform;
        efObj.transform.localPosition = Vector3.zero;
        EffectDic[type] = efObj.GetComponent<EffectsController>();
      }
    }
  }

  public void PlayEffect(List<Fairy.LivePara> types, float size = 1){
    foreach(Fairy.LivePara type in types){
      PlayEffect(type, size);
    }
  }

  public void PlayEffect(Fairy.LivePara type, float size = 1){
    
    if(EffectDic.ContainsKey(type) && EffectDic[type] != null){
      // The size is applied before every play, so each call can resize the effect.
      EffectDic[type].SetEffectSize(size);
      EffectDic[type].Play();
    }
  }

  public void PauseEffect(Fairy.LivePara type){
    if(EffectDic.ContainsKey(type) && EffectDic[type] != null){
      EffectDic[type].Pause();
    }
  }

  public void StopEffect(Fairy.LivePara type){
     if(EffectDic.ContainsKey(type) && EffectDic[type] != null){
      EffectDic[type].Stop();
    }
  }
}
