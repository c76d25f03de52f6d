/*
 * Plays the end-of-game sequence. It locks the home page, sets up the camera and effect, walks
 * each character to its own completion point, then walks them all out and fades them. The counters
 * moveCount and outCount gate each stage, so the next stage starts only once every character in
 * user.chas has finished the previous one. The final stage runs a screen mask and the ending
 * comic, clears the game and opens the main menu, which may then show a character-unlock dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class CompleteGameManager
{
	/// <summary>
	/// Dialogue lines for _StartChat, matched to characters by index.
	/// </summary>
	private List<string> chats = new List<string>();
	private int moveCount;
	private int index;
	private int outCount;


	/// <summary>
	/// 角色移动
	/// </summary>
	public void StartGameComplete()
	{
		AudioManager.instance.StopAll();
		AudioManager.PlaySFX("Effect_CompleteGame");
		CameraController.isLock = false;
		GameManager.isLockHomePage = true;
		CameraController.instance.SetDistanceTime(4);
		CameraController.instance.SetMovePosTime(4);

		CameraController.instance.SetOwnSistance(0);
		CameraController.instance.ChangeRoofAlpha(0);
		// On iPad the camera move target is reset, then set to (230, 0, 0) a tenth of a second
		// later.
		if (Common.isIpad())
		{
			CameraController.instance.movePos = Vector3.zero;
			Timer.RunTimer(() => { CameraController.instance.SetMovePos(new Vector3(230, 0, 0)); }, 0.1f);
		}

		HideUI();
		SetPosition();
		ShowEffect();
	}

	private void SetPosition()
	{
		// Works on a copy of the completion points. Each pick is removed, so no two characters
		// share a point; points are handed out greedily in user.chas order.
		var list = new List<Vector3>();
		list.AddRange(DotManager.Instance.gameCompleteList);

		foreach (var cha in GameManager.instance.user.chas)
		{
			var c = cha;
			var pos = BestNear(list, c);
			list.Remove(pos);

			c.actionController.MoveToTarget(pos, () =>
			{
				c.fairyActionController.StartIdle();
				// Each arrival gives that character's last-hour line and counts toward
				// MoveToInitPos.
				GameManager.instance.user.complainManager.ShowComplateGameChaChat(cha);
				MoveToInitPos();
			}, true, BaseActionController.ActionType.moving, 0f);
		}
	}

	private void MoveToInitPos()
	{
		// When the count reaches the party size, everyone walks out together.
		moveCount++;
		if (moveCount >= GameManager.instance.user.chas.Count)
		{
			MoveToOut();
		}
	}

	private void StartChat()
	{
		var id = 0;
		if (GameManager.instance.user.chas.Count == 1)
		{
			// Range's upper bound is exclusive, so each party size picks one of three ids, e.g.
			// 9101 to 9103 for one character; four or more characters share the 94xx set.
			id = UnityEngine.Random.Range(9101, 9104);
		}
		else if (GameManager.instance.user.chas.Count == 2)
		{
			id = UnityEngine.Random.Range(9201, 9204);
		}
		else if (GameManager.instance.user.chas.Count == 3)
		{
			id = UnityEngine.Random.Range(9301, 9304);
		}
		else
		{
			id = UnityEngine.Random.Range(9401, 9404);
		}

		chats.AddRange(GameDataManager.instance.chatDataDic[id].task.Split('#'));
		_StartChat();
	}

	private void _StartChat()
	{
		// Each call shows line index for character index for 3 seconds and passes itself as the
		// finish callback. It stops when either characters or lines run out.
		if (index >= GameManager.instance.user.chas.Count || index >= chats.Count)
		{
			MoveToOut();
			return;
		}

		var c = GameManager.instance.user.chas[index];
		c.chatBullel.ShowByTime(chats[index], 3, _StartChat);
		index++;
	}

	private Vector3 BestNear(List<Vector3> list, Character cha)
	{
		var result = Vector3.zero;
		foreach (var a in list)
		{
			// Vector3.zero marks that nothing is picked yet, so the first point seeds the result;
			// an empty list returns Vector3.zero.
			if (result == Vector3.zero)
				result = a;
			if (Vector3.Distance(a, cha.actionController.transform.position) <
			    Vector3.Distance(result, cha.actionController.transform.position))
			{
				result = a;
			}
		}
		return result;
	}

	private void MoveToOut()
	{
		foreach (var cha in GameManager.instance.user.chas)
		{
			var tempC = cha;
			// All characters head to the first BPY point.
			tempC.actionController.MoveToTarget(DotManager.Instance.BPY[0], () =>
			{
				MoveOutComplete(tempC);
			}, true, BaseActionController.ActionType.walk, 0f);
		}
	}

	private void MoveOutComplete(Character c)
	{
		c.fairyActionController.ChangeChaAlpha(0, 1, 0.1f, 0);
		outCount++;
		// Once every character has faded, the screen transition starts.
		if (outCount >= GameManager.instance.user.chas.Count)
		{
			HideScreen();
		}
	}

	private void HideUI()
	{
		UIController.instance.Hide<HomePageView>();
	}

	private void HideScreen()
	{
		CameraController.instance.ResetDistanceMoveAndMovePosTime();
		AudioManager.instance.StopAll();
		MainUI.instance.ShowStartMask(1, () =>
		{
			SceneEffectMangager.instance.StopCompleteGameEffect();
			MainUI.instance.HideStartMask(1);
			UIController.instance.Show<ComicView>(GameDataManager.instance.endGameComicDic, () =>
			{
				GameManager.instance.Clear();
				SceneEffectMangager.instance.StopCompleteGameEffect();
				MainUI.instance.ShowStartMask(0.2f, () =>
				{
					//返回标题菜单
					var param = new Dictionary<string, object>();
					param.Add("ShowComplate", new Action(() =>
					{
						// Runs only if a ShowNewChaDialog value was saved. The last purchase item
						// whose conditionData equals that value gives the id; with no match, the
						// key is kept and nothing shows.
						if(!SerializeData.instance.hasKey("ShowNewChaDialog")) return;
						var crossCode = int.Parse(SerializeData.instance.GetValue("ShowNewChaDialog"));
						var id = 0;
		                                
						foreach (var conditionData in GameDataManager.instance.purchaseItemDic.Values) {
							if (conditionData.conditionData == crossCode) {
								id = conditionData.itemId;
							}
						}
						if(id == 0)return;
						SerializeData.instance.ClearKey("ShowNewChaDialog");
						// The icon name pads the id to three digits, e.g. 7 gives NO_007.
						UIController.instance.Show<PublicDialogView>(new object[]{new Dictionary<string, object>
							{
								{ "message", Common.L(string.Format("UnlockCha_{0}",id)) },
								{ "shouldShowMask", true },
								{"icon",string.Format("NO_{0:000}",id)},
								{ "onConfirm", new Action(()=>
									{
										AudioManager.PlaySFX(SoundID.UI_close, 0f);
									}) },

							}});
					}));
					UIController.instance.Show<MainMenuView>(param);
					
				});
			},"BGM_6");

		});
	}

	private void ShowEffect()
	{
		SceneEffectMangager.instance.PlayCompleteGameEffect();
	}
}
