/*
 * Handles a click on a tree: it plays the hit animation, drops leaves only in the normal or winter
 * style, reports the "Tree" achievement and plays the tree sound. The lock flag ignores further
 * clicks until the callback passed to StartAction clears it.
 */
using UnityEngine;
using System;

public class TreeActionController : BaseActionController
{
	public EffectsController luoyeEffect;
	public EffectsController luoyeEffect_Winter;

	bool isLockTreeSound = false;

	public void ClickTree()
	{
		if (isLockTreeSound) {
			return;
		}

		StartAction (ActionType.beiji,new Action(()=>{
			isLockTreeSound = false;
		}));

		EffectsController effect = null;
		// Only the normal and winter styles drop leaves; other styles play no effect.
		switch (SceneStyleController.currentStyle) {
		case SceneStyle.normal:
			effect = luoyeEffect;
			break;
		case SceneStyle.winter:
			effect = luoyeEffect_Winter;
			break;
		default:
			break;
		}

		if (effect != null) {
			effect.Play();
		}
			
		GameAchievementManager.instance.CompleteAchivement("Tree");

		if (!isLockTreeSound) {
			isLockTreeSound = true;
			AudioManager.PlaySFX("Scene_tree");
		}
	}
}
