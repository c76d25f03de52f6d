/*
 * Plays a wild animal raid on the home base that only starts when some character has chosen desk
 * 214. The character nearest the animal's battle point becomes the target, and after a 2-second
 * timer the animal is spawned from the event parameters, given an HP bar and escape button, and
 * sent into StartBattle. WillAttack drives one recursive attack loop per attacker and defender
 * pair until either side dies, then branches to KillWildAnimal or KillCharacterEscape. Escape sets
 * isEscape, so the animal's next round becomes a chase instead of an attack. ResumeJob returns the
 * fighters to their work and counts completions in resumeJobCount, and OnEndEvent runs once that
 * count is reached.
 */
#pragma warning disable 0414

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WildAnimalEvent : DayLogicEvent
{
    FairyActionController wildAction;
    Character target;
    List<Vector3> PosList = new List<Vector3>();
    WildAnimal wild;

    List<int> values;
    AudioSource audiosource;
    bool isEscape;
    int animalAttackCount;
    int resumeJobCount;

    List<Character> helpList = new List<Character>();
    /// <summary>
    /// Maps animal id 1, 2 or 3 to the bear, wolf or bug complaint, and any other id to None;
    /// OnEndEvent parses "AVP_" plus this name, so each value returned here needs a matching AVP_
    /// member or Enum.Parse throws.
    /// </summary>
    public ComplainType complainType
    {
        get
        {
            if (wild.id == 1)
            {
                return ComplainType.DamageForBear;

            }
            else if (wild.id == 2)
            {
                return ComplainType.DamageForWolf;

            }
            else if (wild.id == 3)
            {
                return ComplainType.DamageForBug;

            }

            return ComplainType.None;
        }
    }
    public WildAnimalEvent(DayEventData data) : base(data)
    {
        this.data = data;
    }

    public override void OnStartEvent()
    {
        // With no character on desk 214 the event returns at once, before the sound, the battle
        // flag or base.OnStartEvent.
        Character[] freeChas = GameManager.instance.user.chas.Where(c => c.chooseDesk != null && c.chooseDesk.deskId == 214).ToArray();
        if (freeChas.Length == 0)
        {
            return;
        }

        AudioManager.PlaySFX(SoundID.Explorer_danger);

        GameManager.instance.isExperienceBattleEvent = true;

        base.OnStartEvent();
        EventComplete();
        ProcessChaWarning();

        PosList = DotManager.Instance.BWildAnimalPos;

        // Keeps whichever character is strictly closer to PosList[1]; with distances 4 then 3 the
        // second wins, and on a tie the earlier one stays.
        foreach (var cha in freeChas)
        {
            if (target == null || Vector3.Distance(PosList[1], target.actionController.transform.position) > Vector3.Distance(PosList[1], cha.actionController.transform.position))
            {
                target = cha;
            }
        }

        Timer.RunTimer(() =>
        {
            // eventPars is a comma list: [0] animal id, [1] hp, [2] attack, [3] sickness ratio for
            // id 3 or injury ratio for other ids, [4] miss ratio.
            values = data.eventPars.Split(',').Select(int.Parse).ToList();
            int wildId = values[0];
            wild = LoadWildAnimal(wildId, DotManager.Instance.BWildAnimalPos[0]);
            // The maximum hp is fixed at 120 whatever hp the parameters give.
            wild.liveParasMax[Fairy.LivePara.hp] = 120;
            signObj = wild.fairyActionController.gameObject;

            wild.name = "WildAnimal";
            wild.liveParas[Fairy.LivePara.hp] = values[1];
            wild.liveParas[Fairy.LivePara.atk] = values[2];

            if (wildId == 3)
            {
                wild.liveParas[Fairy.LivePara.atkSickRatio] = values[3];
            }
            else
            {
                wild.liveParas[Fairy.LivePara.atkInjuryRatio] = values[3];
            }

            wild.liveParas[Fairy.LivePara.missRatio] = values[4];
            wildAction = wild.fairyActionController;

            wildAction.ChangeDirection("l");
            wildAction.StartMoving();

            // Scales the sprite by hp: hp 100 gives (50/50 + 1) = 2 times, hp 75 gives 1.5 times,
            // and hp of 50 or less leaves it unchanged.
            if (wild.hp > 50)
            {
                wild.fairyActionController.transform.localScale = ((wild.hp - 50f) / 50f + 1f) * wild.fairyActionController.transform.localScale;
            }

            UIController.instance.GetUI<HomePageView>().enemyHPWdiget.SetFairy(wild);

            FollowGameObject follow = UIController.instance.GetUI<HomePageView>().enemyHPWdiget.gameObject.GetComponent<FollowGameObject>();
            follow.SetAim(wild.fairyActionController.gameObject);
            follow.SetMovePos(new Vector3(-0.5f, 3.8f, 0));
            follow.RefreshFollow();

            FollowGameObject escapeFollow = MainUI.instance.escapeBtn.GetComponent<FollowGameObject>();
            escapeFollow.SetAim(wild.fairyActionController.gameObject);
            escapeFollow.SetMovePos(new Vector3(0, -1f, 0));
            escapeFollow.RefreshFollow();

            // The audio source is fetched once and replayed on later starts.
            if (audiosource == null)
            {
                audiosource = AudioManager.instance.GetChannel(AudioManager.ChannelID.ANIMAL).PlayOnce("animal_normal" + wildId, 0f);
            }
            audiosource.Play();

            StartBattle();
        }, 2);
    }

    void HelpBattle()
    {
        // Slot 0 of AWildAnimalPos is used by the target in StartBattle, so helpers take slots
        // from 1 upward, one per helper.
        int i = 1;
        foreach (var cha in GameManager.instance.user.chas)
        {
            // Every character at home is flagged in battle, the guard too, before the skip below;
            // explorers are left out, as only the guard and helpers are reset in _ResumeJob.
            if (!cha.isExplore)
                cha.battleController.isInBattle = true;
            if (cha.isExplore || cha == target)
            {
                continue;
            }
            // Set only when at least one helper joins; it is cleared again when a character
            // reaches its desk in _ResumeJob.
            GameManager.instance.isWildEvent = true;

            cha.battleController.isMoveToBattle = true;
            helpList.Add(cha);
            if (cha.actionController.isRandomWalk)
            {
                cha.actionController.StopWalk();
            }
            // Each helper's arrival callback starts its own attack loop against the animal.
            Character tempC = cha;

            tempC.fairyActionController.MoveToTarget(DotManager.Instance.AWildAnimalPos[i],
            () =>
            {
                cha.battleController.isMoveToBattle = false;
                tempC.fairyActionController.ChangeDirection(wild.fairyActionController.transform.position);
                WillAttack(tempC, wild);
            }, true, BaseActionController.ActionType.moving);
            i++;
        }
    }

    /// <summary>
    /// The animal tweens to PosList[1] over 2 seconds, then helpers and the target are sent to
    /// their slots, and the animal goes on to PosList[2] over 1.5 seconds before starting its own
    /// attack loop on the target.
    /// </summary>
    void StartBattle()
    {
        float transTime = 2f;
        float moveTime = 1.5f;

        TweenCenter.Move(wildAction.gameObject, PosList[1], transTime, (obj) =>
        {
            wildAction.StartMoving();

            HelpBattle();
            UIController.instance.GetUI<HomePageView>().enemyHPWdiget.SetFairy(wild);
            target.battleController.isWillDeath = true;

            target.fairyActionController.MoveToTarget(DotManager.Instance.AWildAnimalPos[0], () =>
            {
                target.fairyActionController.ChangeDirection("r");
                WillAttack(target, wild);
            }, true, BaseActionController.ActionType.moving);

            TweenCenter.Move(wildAction.gameObject, PosList[2], moveTime, (o) =>
            {
                WillAttack(wild, target);
            });
        });
    }


    //逃跑
    void Escape()
    {
        // Escape is ignored once the animal is dead.
        if (!wild.isAlive)
        {
            return;
        }
        isEscape = true;

        var chas = new List<Character>();
        chas.Add(target);
        chas.AddRange(helpList);
        // Dead characters are skipped without using up an escape slot.
        int i = 0;
        foreach (var cha in chas)
        {
            if (!cha.isAlive)
            {
                continue;
            }

            // Miss ratio is raised by 100 while retreating and lowered by 100 on arrival; mood
            // drops by 5.
            cha.changeLivePar(Fairy.LivePara.missRatio, 100);
            cha.changeMood(-5);
            Character tempC = cha;
            tempC.fairyActionController.MoveToTarget(DotManager.Instance.AWildAnimalEscapePos[i],
                () =>
                {
                    tempC.fairyActionController.StartIdle();
                    cha.changeLivePar(Fairy.LivePara.missRatio, -100);

                }, true, BaseActionController.ActionType.moving);
            i++;
        }
    }


    //敌人追
    void EnemyChase()
    {
        // The animal dashes to BPY[1], attacks once, turns right and walks back to its spawn point
        // over 3 seconds, then WildMoveBack finishes the event.
        wildAction.StartMoving();

        TweenCenter.Move(wildAction.gameObject, DotManager.Instance.BPY[1], 0.5f, (o) =>
        {
            wild.fairyActionController.StartAction(BaseActionController.ActionType.attack, () =>
            {
                wildAction.StartMoving();
                wild.fairyActionController.ChangeDirection("r");
                TweenCenter.Move(wildAction.gameObject, DotManager.Instance.BWildAnimalPos[0], 3f, (o2) =>
                {
                    WildMoveBack();
                });
            });
        });
    }

    void WillAttack(Fairy orign, Fairy target)    //orign:攻击方 target:迎击方
    {


        // Every animal round counts, recursive calls included, so the escape button is enabled at
        // the start of its second round.
        if (orign is WildAnimal)
        {
            animalAttackCount++;
            if (animalAttackCount == 2)
            {
                MainUI.instance.escapeBtn.SetAction(Escape);
            }
        }
        // Once fleeing, only the animal's loop turns into a chase; loops where characters attack
        // keep running.
        if (isEscape && orign is WildAnimal)
        {
            EnemyChase();
            return;
        }


        // Stops a loop whose side is already dead, as when another helper's hit killed the animal
        // first.
        if (!orign.isAlive || !target.isAlive)
        {
            return;
        }

        orign.fairyActionController.StartBattleAction(orign.attackType(), () =>                //orign开始攻击
        {

            if (Common.RandomHit(target.miss))                                                  //target闪避判断
            {

                target.battleController.PlayMissEffect(-45);
            }
            else
            {

                // Ratios are percentages, so an injury ratio of 30 gives a 0.3 chance per landed
                // hit; a ratio of 0 skips the roll.
                if (orign.GetLivePara(Fairy.LivePara.atkInjuryRatio) > 0 && Common.RandomHit(orign.GetLivePara(Fairy.LivePara.atkInjuryRatio) / 100f))//受伤判断
                {
                    target.changeInjury(1);
                }
                if (orign.GetLivePara(Fairy.LivePara.atkSickRatio) > 0 && Common.RandomHit(orign.GetLivePara(Fairy.LivePara.atkSickRatio) / 100f))   //生病判断
                {
                    target.changeSick(1);
                }

                target.battleController.ReceiveDamage(orign.attack);                             //target受到伤害

                // Only damage to the animal updates the HP bar, and its death plays the die action
                // before the bar hides.
                if (target == wild)
                {
                    UIController.instance.GetUI<HomePageView>().enemyHPWdiget.RefreshBlood();
                    if (!target.isAlive)                                            //若为wild死亡隐藏BOSS血条
                    {
                        wild.fairyActionController.StartAction(BaseActionController.ActionType.die, () =>
                        {
                            UIController.instance.GetUI<HomePageView>().enemyHPWdiget.Hide();
                        });
                    }
                }
            }
        }, () =>                                                                           //攻击完毕判断
        {
            // The loop whose round ends with the defender dead handles the outcome; other loops
            // stop at the alive check on their next call.
            if (target.isAlive)                 //若target存活继续循环
            {
                WillAttack(orign, target);
            }
            else if (target == wild)
            {
                KillWildAnimal();
            }
            else if (target is Character)
            {
                KillCharacterEscape();
            }
        });
    }

    /// <summary>
    /// Files a complaint for the target, records an achievement keyed by animal id, and stops every
    /// home character; after 3 seconds the rewards are created and shown, and closing the loot view
    /// unlocks the camera and resumes jobs.
    /// </summary>
    void KillWildAnimal()
    {
        GameManager.instance.user.complainManager.AttempComplain(target, complainType);

        MainUI.instance.escapeBtn.HideBtn();
        GameAchievementManager.instance.CompleteAchivement("KillWildAnimal_" + values[0]);

        foreach (var cha in GameManager.instance.user.chas)
        {
            if (cha.isExplore)
            {
                continue;
            }
            if (cha.battleController.isMoveToBattle)
            {
                cha.actionController.StopNav();
            }
            cha.actionController.StartIdle();
        }

        target.battleController.isWillDeath = false;

        Timer.RunTimer(() =>
        {
            var items = new List<Item>();
            // rewardConfig is a comma list of item parameters; empty entries are skipped.
            foreach (var str in data.eventSuccessReward.rewardConfig.Split(',').Where(str => !string.IsNullOrEmpty(str)))
            {
                Item item = Item.GetItemByParameter(str);
                items.Add(item);
                GameManager.instance.inventory.CreateItem(item.id, item.amount);
            }
            UIController.instance.Show<LootItemView>(items, Common.L("WildAnimalEvent_4"), () =>
            {
                CameraController.isLock = false;
                ResumeJob();
            });
        }, 3f);
    }

    void KillCharacterEscape()
    {
        // Marks the target's death with this accident code and lets its desk check its occupant.
        target.accidentDie = 9604;
        MainUI.instance.escapeBtn.HideBtn();
        if (target.chooseDesk != null)
        {
            target.chooseDesk.CheckChaAlive();
        }

        // If the dead target is leading, helpers and the animal freeze and the event ends after 3
        // seconds without ResumeJob.
        if (target.isLeading)
        {
            foreach (Character cha in helpList)
            {
                cha.actionController.PauseAction();
            }
            wild.fairyActionController.PauseAction();
            UIController.instance.GetUI<HomePageView>().enemyHPWdiget.Hide();
            Timer.RunTimer(OnEndEvent, 3f);
        }
        else
        {
            int i = 0;
            foreach (var cha in helpList)
            {
                Character tempC = cha;
                tempC.fairyActionController.MoveToTarget(DotManager.Instance.AWildAnimalEscapePos[i],
                () =>
                {
                    tempC.fairyActionController.StartIdle();
                }, true, BaseActionController.ActionType.moving);
                i++;
            }

            // Subtracting (-1, 0, 0) places the animal one unit to the right of the fallen target.
            TweenCenter.Move(wildAction.gameObject, target.fairyActionController.transform.position - new Vector3(-1f, 0, 0), 0.5f, (o) =>
            {
                wild.fairyActionController.StartAction(BaseActionController.ActionType.beiji, true);

                target.fairyActionController.ChangeChaAlpha(1f, 0, 0.5f, 3f, () =>     //闪烁渐隐后返回地点
                {
                    WildMoveBack();
                });

            });
        }
    }


    /// <summary>
    /// Clears the target's pending-death flag before the death check, hides the HP bar and starts
    /// ResumeJob.
    /// </summary>
    void WildMoveBack()
    {
        wildAction.StartMoving();
        wildAction.ChangeDirection("r");
        target.battleController.isWillDeath = false;
        GameManager.instance.deathManager.CheckDeath();

        UIController.instance.GetUI<HomePageView>().enemyHPWdiget.Hide();
        ResumeJob();
    }

    /// <summary>
    /// The animal's fade adds one tick to resumeJobCount, and the target and each helper add
    /// another when they get back to work.
    /// </summary>
    void ResumeJob()
    {
        wild.fairyActionController.ChangeChaAlpha(1f, 0, 0.5f,
            0, () =>
        {
            _ResumeJob2();

        });


        _ResumeJob(target);

        foreach (var cha in helpList)
        {
            _ResumeJob(cha);

        }
    }

    /// <summary>
    /// With a living target the event ends after helpers + 2 ticks (animal, target, helpers),
    /// otherwise after helpers + 1; with 2 helpers and a living target that is 4.
    /// </summary>
    void _ResumeJob2()
    {
        resumeJobCount++;
        if (target.isAlive)
        {
            if (resumeJobCount >= helpList.Count + 2)
            {
                OnEndEvent();
            }
        }
        else if (resumeJobCount >= helpList.Count + 1)
        {
            OnEndEvent();
        }
    }

    public override void OnEndEvent()
    {
        // The AVP complaint is filed only when the target survived.
        if (target.isAlive)
        {
            GameManager.instance.user.complainManager.AttempAVPComplain((ComplainType)System.Enum.Parse(typeof(ComplainType), "AVP_" + complainType), null);
        }

        base.OnEndEvent();
    }

    void _ResumeJob(Character cha)
    {
        // Cleared before the alive check so dead characters also leave battle; they return without
        // adding a tick.
        cha.battleController.isInBattle = false;
        if (!cha.isAlive)
        {
            return;
        }

        // A character without a desk wanders and ticks at once; one with a desk walks back and
        // ticks on arrival.
        if (cha.chooseDesk == null)
        {
            cha.actionController.RandomWlak();
            _ResumeJob2();
        }
        else
        {
            cha.actionController.MoveToTarget(() =>
            {
                _ResumeJob2();

                GameManager.instance.isWildEvent = false;
                // Desk 211 faces left; other desks turn the character around.
                if (cha.chooseDesk.deskId == 211)
                {
                    cha.fairyActionController.ChangeDirection("l");
                }
                else
                {
                    cha.actionController.TurnAround();
                }

                if (cha.chooseDesk != null)
                {
                    // Desks under construction or shabby set the character working; others replay
                    // the desk's own action.
                    if (cha.chooseDesk.isCreateState || cha.chooseDesk.isShabby)
                    {
                        cha.actionController.StartWorking();
                    }
                    else
                    {
                        cha.actionController.StartAction(cha.chooseDesk.actionType, cha.chooseDesk.isActionLoop);
                    }
                }
            });
        }
    }
}
