/*
 * Same load-and-control pattern as the life effects, but for a single selected status effect. Init
 * loads "Prefab/Effect/selectedEffect" under the action controller, and PlayEffect, PauseEffect
 * and StopEffect act on it only once it has loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatusEffectController {
  public enum statusEffect{
    selected
  }
  private Dictionary<statusEffect, EffectsController>  EffectDic = new Dictionary<statusEffect, EffectsController>{
    {statusEffect.selected, null}
  };

  public void Init(CharacterActionController actionCon){
    List<statusEffect> Keys = new List<statusEffect>();
    // Only null slots are loaded, so calling Init again adds nothing.
    foreach(statusEffect type in EffectDic.Keys){
       if(EffectDic[type] == null){
         Keys.Add(type);
       }
    }

    foreach(statusEffect type in Keys){
      GameObject efObj = ResourcesManager.LoadGameObject(string.Format("Prefab/Effect/{0}Effect", type.ToString().ToLower()));
      if(efObj != null){
        efObj.transform.parent = actionCon.transform;
        // A fixed small offset from the controller rather than its origin.
        efObj.transform.localPosition = new Vector3(0.1f, 0.1f, 0.05f);
        EffectDic[type] = efObj.GetComponent<EffectsController>();
        // Stopped right after loading, so the effect stays hidden until PlayEffect is called.
        EffectDic[type].Stop();
      }
    }
  }

  public void PlayEffect(List<statusEffect> types, float size = 1){
    foreach(statusEffect type in types){
      PlayEffect(type, size);
    }
  }

  public void PlayEffect(statusEffect type, float size = 1){
    // Unknown or unloaded types are ignored.
    if(EffectDic.ContainsKey(type) && EffectDic[type] != null){
      EffectDic[type].SetEffectSize(size);
      EffectDic[type].Play();
    }
  }

  public void PauseEffect(statusEffect type){
    if(EffectDic.ContainsKey(type) && EffectDic[type] != null){
      EffectDic[type].Pause();
    }
  }

  public void StopEffect(statusEffect type){
     if(EffectDic.ContainsKey(type) && EffectDic[type] != null){
      EffectDic[type].Stop();
    }
  }
}
