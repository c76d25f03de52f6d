/*
 * Handles a character's death and decides when its death screen appears. A lead character's death
 * switches the music and camera and, after 3 seconds, saves, opens the notebook and ends the game.
 * Other deaths are logged and return worn equipment, then either show the death view at once
 * through currentDeath or wait in deathList. CheckDeath takes the next waiting death, or when none
 * remain clears currentDeath and returns to exploring, day end or the home page.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DeathManager
{
	public List<Character> deathList = new List<Character>();
	public Character currentDeath;

	public DeathManager()
	{
	}

	public void Death(Character cha)
	{
		Watchdog.Log(cha.chaData.name + "\t is Die");

		GameManager.instance.user.DeathCha();

		NormalDie(cha);
	}

	private void NormalDie(Character cha)
	{
		if (cha.isLeading)
		{
			AudioManager.instance.GetChannel(AudioManager.ChannelID.BGM).Stop(true);
			AudioManager.PlayBGM("BGM_3", false, true);
			CameraController.instance.DeathCamera();

			// Hides a death view already open for an earlier death before the lead's death takes
			// over currentDeath.
			EndCurrentChaDeathExecute();

			currentDeath = cha;

			Timer.RunTimer(StartDeathExecute, 3);
		}
		else
		{
			if (cha.isExplore)
			{
				GameManager.instance.user.noteManager.AddTaskRequestResult(GameManager.instance.exploreController.data.name,
					string.Format(Common.L("Character_Dead"), cha.chaData.fullName),false);
			}
			else
			{
				GameManager.instance.user.noteManager.AddHomeTaskRequestResult(string.Format(Common.L("Character_Dead"), cha.chaData.fullName),false);
			}
			
			AudioManager.PlaySFX("UI_death", false, false);

			// Worn items are re-created in the inventory only for characters at home.
			ReturnEquipment(cha);

			// The history entry names a random character from playChaList together with the dead
			// character's last name.
			var e = string.Format(Common.L(this, 1), GameManager.instance.playChaList[Random.Range(0, GameManager.instance.playChaList.Count)].chaData.lastName, cha.chaData.lastName);
			GameManager.instance.user.AddHistoryEvent(e);

			// The death shows at once only when no other death view is in progress and the
			// character is not flagged isWillDeath; otherwise it waits in deathList. While
			// exploring, it is queued and the exploration fails.
			if (!cha.battleController.isWillDeath && currentDeath == null)
			{
				if (GameManager.instance.exploreController.isExplore)
				{
					deathList.Add(cha);
					GameManager.instance.exploreController.ExploreFailForChaDie();
				}
				else
				{
					currentDeath = cha;
					StartDeathExecute();
				}
			}
			else
			{
				deathList.Add(cha);
			}

			// Each day is recorded at most once, however many characters die on it.
			if (!GameManager.instance.user.chaDeathDay.Contains(GameManager.instance.currentDay))
				GameManager.instance.user.chaDeathDay.Add(GameManager.instance.currentDay);
		}
	}

	private void ReturnEquipment(Character cha)
	{
		if (!cha.isExplore)
		{
			foreach (var equipment in cha.WearEquipmentDic.Values)
			{
				if (equipment != null)
					GameManager.instance.user.inventory.CreateItem(equipment.id, 1);
			}
		}
	}

	private void EndCurrentChaDeathExecute()
	{
		if (currentDeath != null)
			UIController.instance.Hide<DieView>();
	}

	/// <summary>
	/// Expects currentDeath to be set before it is called.
	/// </summary>
	private void StartDeathExecute()
	{
		if (currentDeath.isLeading)
		{
			SerializeData.instance.SaveCurrentHour(false);

			UIController.instance.Show<NoteBookView>(currentDeath, GameManager.instance.user.currentDay);
			
			if(currentDeath.isExplore)
				GameManager.instance.exploreController.ExploreFailForChaDie();
			else
				ExploreScene.instance.HideExploreScene(0,null,true);
			GameManager.instance.GameOver();
			//结束游戏
			currentDeath = null;
			return;
		}

		// A non-lead character leaves the party before the view shows; in winter mode no view
		// appears.
		GameManager.instance.user.chas.Remove(currentDeath);
		
		if(!ComicViewController.WinterMode)
			UIController.instance.Show<DieView>(currentDeath);
		currentDeath.Clear();
	}

	public bool hasDeathCha()
	{
		return deathList.Count > 0;
	}

	public void CheckDeath()
	{
		if (deathList.Count > 0)
		{
			// The previous death leaves the party before the next queued one replaces it, and an
			// open DieView is refreshed rather than shown again.
			GameManager.instance.user.chas.Remove(currentDeath);
			currentDeath = deathList[0];
			deathList.Remove(currentDeath);

			
			var dieView = UIController.instance.GetUI<DieView>();
			if (dieView != null && dieView.isShowing)
			{
				dieView.OnShowSetup(new object[]{currentDeath});
			}
			else
			{
				UIController.instance.Show<DieView>(currentDeath);	
			}
			
			currentDeath.Clear();
		}
		else
		{
			//remove 离开列表
			if (GameManager.instance.user.chas.Contains(currentDeath))
			{
				GameManager.instance.user.RemoveLeave(currentDeath);
			}
			GameManager.instance.hasDid = false;
			if (GameManager.instance.exploreController.isExplore)
			{
				UIController.instance.Show<ExploreRecView>();
			}
			else
			{
				// At or after dayEndHour the death view closes and the day ends; earlier, the home
				// page returns, with the start button re-enabled if the game is waiting.
				if (GameManager.instance.currentHour >= GameManager.dayEndHour)
				{
					UIController.instance.Hide<DieView>();
					GameManager.instance.EndDay();
				}
				else
				{
					UIController.instance.Show<HomePageView>();
					if (GameManager.instance.isWait)
					{
						UIController.instance.GetUI<HomePageView>().SetStartBtn(true);
					}
				}
			}
			
			currentDeath = null;
		}
	}
}
