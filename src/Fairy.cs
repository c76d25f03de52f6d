/*
 * Base type for scene beings with stats. It keeps current and maximum values for each LivePara,
 * loads a prefab, binds its FairyActionController, places it and creates its BattleController.
 * Each constructor except the parameterless one runs setId, then initPrefab, an optional
 * SetPosition and initBattleController in that order. Overrides of initPrefab or prefabPath
 * therefore run inside the base constructor, before the subclass constructor body. Derived stats
 * add Character equipment on top of the stored values, and Clear tears down the widgets, the
 * battle controller and the scene object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fairy
{
    public int id;
    public string name;
    public string description;
    public FairyActionController fairyActionController;
    /// <summary>
    /// These are the keys of liveParas and liveParasMax. None has no entry in either dictionary, so
    /// GetLivePara(None) and changeLivePar(None, x) throw KeyNotFoundException.
    /// </summary>
    public enum LivePara
    {
        None,
        /// <summary>
        /// 生命值
        /// </summary>
        hp,
        /// <summary>
        /// 患病
        /// </summary>
        sick,
        /// <summary>
        /// 饥饿
        /// </summary>
        hungry,
        /// <summary>
        /// 受伤
        /// </summary>
        injury,
        /// <summary>
        /// 信任度
        /// </summary>
        mood,
        /// <summary>
        /// 攻击力
        /// </summary>
        atk,
        atkInjuryRatio,
        atkSickRatio,
        /// <summary>
        /// 防御力
        /// </summary>
        defense,
        /// <summary>
        /// 闪避
        /// </summary>
        missRatio,
        /// <summary>
        /// 命中
        /// </summary>
        hitRatio
    }
    /// <summary>
    /// 生活力（生命值、患病、饥饿、受伤、信任度）
    /// </summary>
    public Dictionary<LivePara, int> liveParas;
    /// <summary>
    /// 生活力上限（生命值、患病、饥饿、受伤、信任度）
    /// </summary>
    public Dictionary<LivePara, int> liveParasMax;
    public BattleController battleController;
    public BubbleWidget chatBullel;
    public ExploreBloodWidget bloodWidget;
    /// <summary>
    /// Holds the prefab path for the constructors that take one, and the base prefabPath returns
    /// it. For the id-only constructors it stays null unless a subclass overrides prefabPath.
    /// </summary>
    string path;
    public Fairy()
    {
        // Current values start at 0 except hitRatio, which starts at 100. A new Fairy therefore
        // has 0 hp, and isAlive is false until hp is raised.
        liveParas = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,0},
            {LivePara.hungry,0},
            {LivePara.mood,0},
            {LivePara.sick,0},
            {LivePara.injury,0},
            {LivePara.atk,0},
            {LivePara.atkInjuryRatio,0 },
            {LivePara.atkSickRatio,0 },
            {LivePara.defense,0},
            {LivePara.missRatio,0 },
            {LivePara.hitRatio,100 }
        };
        // changeLivePar clamps to these caps: most stats top out at 100, sick and injury at 3, and
        // hitRatio at 200.
        liveParasMax = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,100},
            {LivePara.hungry,100},
            {LivePara.mood,100},
            {LivePara.sick,3},
            {LivePara.injury,3},
            {LivePara.atk,100},
            {LivePara.atkInjuryRatio,100 },
            {LivePara.atkSickRatio,100 },
            {LivePara.defense,100},
            {LivePara.missRatio,100 },
            {LivePara.hitRatio,200 }
        };
    }
    public Fairy(string path, int id, Vector3 v3)
    {
        liveParas = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,0},
            {LivePara.hungry,0},
            {LivePara.mood,0},
            {LivePara.sick,0},
            {LivePara.injury,0},
            {LivePara.atk,0},
            {LivePara.atkInjuryRatio,0 },
            {LivePara.atkSickRatio,0 },
            {LivePara.defense,0},
            {LivePara.missRatio,0 },
            {LivePara.hitRatio,100 }
        };
        liveParasMax = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,100},
            {LivePara.hungry,100},
            {LivePara.mood,100},
            {LivePara.sick,3},
            {LivePara.injury,3},
            {LivePara.atk,100},
            {LivePara.atkInjuryRatio,100 },
            {LivePara.atkSickRatio,100 },
            {LivePara.defense,100},
            {LivePara.missRatio,100 },
            {LivePara.hitRatio,200 }
        };
        // The path is stored before initPrefab because the base prefabPath returns it.
        this.path = path;
        setId(id);
        initPrefab();
        // SetPosition comes after initPrefab because it uses the fairyActionController that
        // initPrefab binds.
        SetPosition(v3);
        initBattleController();
    }
    public Fairy(string path, int id)
    {
        liveParas = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,0},
            {LivePara.hungry,0},
            {LivePara.mood,0},
            {LivePara.sick,0},
            {LivePara.injury,0},
            {LivePara.atk,0},
            {LivePara.atkInjuryRatio,0 },
            {LivePara.atkSickRatio,0 },
            {LivePara.defense,0},
            {LivePara.missRatio,0 },
            {LivePara.hitRatio,100 }
        };
        liveParasMax = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,100},
            {LivePara.hungry,100},
            {LivePara.mood,100},
            {LivePara.sick,3},
            {LivePara.injury,3},
            {LivePara.atk,100},
            {LivePara.atkInjuryRatio,100 },
            {LivePara.atkSickRatio,100 },
            {LivePara.defense,100},
            {LivePara.missRatio,100 },
            {LivePara.hitRatio,200 }
        };
        this.path = path;
        setId(id);
        initPrefab();
        initBattleController();
    }
  
    public Fairy(int id, Vector3 v3)
    {
        liveParas = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,0},
            {LivePara.hungry,0},
            {LivePara.mood,0},
            {LivePara.sick,0},
            {LivePara.injury,0},
            {LivePara.atk,0},
            {LivePara.atkInjuryRatio,0 },
            {LivePara.atkSickRatio,0 },
            {LivePara.defense,0},
            {LivePara.missRatio,0 },
            {LivePara.hitRatio,100 }
        };
        liveParasMax = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,100},
            {LivePara.hungry,100},
            {LivePara.mood,100},
            {LivePara.sick,3},
            {LivePara.injury,3},
            {LivePara.atk,100},
            {LivePara.atkInjuryRatio,100 },
            {LivePara.atkSickRatio,100 },
            {LivePara.defense,100},
            {LivePara.missRatio,100 },
            {LivePara.hitRatio,200 }
        };
        // No path is stored here, so initPrefab uses prefabPath, which returns null unless a
        // subclass overrides it.
        setId(id);
        initPrefab();
        SetPosition(v3);
        initBattleController();
    }
    public Fairy(int id)
    {
        liveParas = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,0},
            {LivePara.hungry,0},
            {LivePara.mood,0},
            {LivePara.sick,0},
            {LivePara.injury,0},
            {LivePara.atk,0},
            {LivePara.atkInjuryRatio,0 },
            {LivePara.atkSickRatio,0 },
            {LivePara.defense,0},
            {LivePara.missRatio,0 },
            {LivePara.hitRatio,100 }
        };
        liveParasMax = new Dictionary<LivePara, int>()
        {
            {LivePara.hp,100},
            {LivePara.hungry,100},
            {LivePara.mood,100},
            {LivePara.sick,3},
            {LivePara.injury,3},
            {LivePara.atk,100},
            {LivePara.atkInjuryRatio,100 },
            {LivePara.atkSickRatio,100 },
            {LivePara.defense,100},
            {LivePara.missRatio,100 },
            {LivePara.hitRatio,200 }
        };
        setId(id);
        initPrefab();
        initBattleController();
    }

    public void initChat()
    {
        //初始化对话气泡
        chatBullel = ResourcesManager.LoadGameWidget<BubbleWidget>(MainUI.instance.bubbleParent);
        chatBullel.Init(this);
    }

    protected void initOutline()
    {
        // AddComponent adds a new OutlineController on every call, so calling this twice on one
        // object leaves two.
        this.fairyActionController.outlineController = this.fairyActionController.gameObject.AddComponent<OutlineController>();
        this.fairyActionController.outlineController.Init(this);
    }

    public virtual void SetPosition(Vector3 v3)
    {
        // The nav component is disabled before the transform moves, and this method does not turn
        // it back on.
        fairyActionController.nav.enabled = false;
        fairyActionController.transform.position = v3;
    }

    public virtual string FairyNumber()
    {
        // Id 12 gives "NO_012", and ids above 999 keep all their digits.
        return "NO_" + string.Format("{0:000}", id);
    }

    public void AddDirection()
    {
        this.fairyActionController.AddDirectionFixed();
    }

    protected virtual void initPrefab()
    {
        // The object is reparented under the scene character parent and scaled to one before it is
        // activated. The outline is added before SetFaily, and AddDirection uses the
        // fairyActionController bound a few lines above.
        GameObject prefabObj = ResourcesManager.LoadGameObject(prefabPath());
        this.fairyActionController = prefabObj.GetComponent<FairyActionController>();
        prefabObj.transform.parent = CollisionModeManager.instance.SceneChaParent;
        prefabObj.transform.localScale = Vector3.one;
        prefabObj.SetActive(true);
        initOutline();
        this.fairyActionController.SetFaily(this);
        AddDirection();
    }

    private void setId(int id)
    {
        this.id = id;
    }

    protected void initBattleController()
    {
        this.battleController = new BattleController(this);
    }
    /// <summary>
    /// 模型预制路径
    /// </summary>
    /// <returns></returns>
    public virtual string prefabPath()
    {
        return path;
    }

    public bool isAlive
    {
        get
        {
            // This reads liveParas directly, so an hp of 0 counts as dead.
            return hp > 0;
        }
    }

    public int attack
    {
        get
        {
            // Only a Character with a weapon adds the weapon's attack; for example, atk 10 with a
            // weapon attack of 5 gives 15.
            if(this is Character)
            {
                var cha = this as Character;
                if(cha.Weapon != null)
                {
                    return GetLivePara(LivePara.atk) + cha.Weapon.attack;
                }
            }
            return GetLivePara(LivePara.atk);
        }
    }

    public float hit
    {
        get
        {
            // Plain hit is hitRatio/100 and a long-range weapon takes 50 off hitRatio first; both
            // are capped at 1, so for example 150 gives 1.0.
            float ratio = GetLivePara(LivePara.hitRatio) / 100f;
            if (this is Character)
            {
                var cha = this as Character;
                if (cha.Weapon != null&&cha.Weapon.isLongRange)
                {
                    // The subtraction is floored at 0, so a hitRatio of 30 with a long-range
                    // weapon gives 0.
                    ratio = Math.Max(GetLivePara(LivePara.hitRatio) - 50, 0) / 100f;
                }
            }
            return Math.Min(1, ratio);
        }
    }

    public float miss
    {
        get
        {
            if (this is Character)
            {
                var cha = this as Character;
                if (cha.Armor != null)
                {
                    // With armor, the armor missRatio is added and the sum is floored at 0 but not
                    // capped above. So 10 with armor at -20 gives 0, and 90 with armor at 20 gives
                    // 1.1. Without armor the stored value is used as it is.
                    return Math.Max(GetLivePara(LivePara.missRatio)+ cha.Armor.missRatio, 0) / 100f;
                }
            }
            return GetLivePara(LivePara.missRatio) / 100f;
        }
    }

    public int defense
    {
        get
        {
            var de = GetLivePara(LivePara.defense);
            if(this is Character)
            {
                var cha = this as Character;
                if (cha.Armor != null)
                {
                    // Armor defense is added on top of the stored value, which changeLivePar caps
                    // at 100, so the total can go past 100.
                    de += cha.Armor.defense;
                }
            }
            return de;
        }
    }

    public virtual BaseActionController.ActionType attackType()
    {
        // Default attack type; Enemy overrides it to choose between melee and ranged.
        return BaseActionController.ActionType.attack;
    }

    public void changeHP(int value)
    {
        changeLivePar(LivePara.hp, value);
    }

    public int hp
    {
        get
        {
            return this.liveParas[LivePara.hp];
        }
    }

    public int GetLivePara(LivePara type)
    {
        return this.liveParas[type];
    }

    public void changeSick(int value)
    {
        changeLivePar(LivePara.sick, value);
    }

    public int sick
    {
        get
        {
            return this.liveParas[LivePara.sick];
        }
    }

    public void changeHungry(int value)
    {
        changeLivePar(LivePara.hungry, value);
    }

    public int hungry
    {
        get
        {
            return this.liveParas[LivePara.hungry];
        }
    }

    public void changeInjury(int value)
    {
        changeLivePar(LivePara.injury, value);
    }

    public int injury
    {
        get
        {
            return this.liveParas[LivePara.injury];
        }
    }

    public void changeMood(int value)
    {
        changeLivePar(LivePara.mood, value);
    }

    public int mood
    {
        get
        {
            return this.liveParas[LivePara.mood];
        }
    }
    /// <summary>
    /// 改变角色的生活力
    /// </summary>
    /// <param name="type">生活力类型</param>
    /// <param name="value">变化值，正数是增加，负数是减少</param>
    public virtual void changeLivePar(LivePara type, int value)
    {
        // A zero change returns early, so it is neither clamped nor logged.
        if (value == 0)
        {
            return;
        }
        // The result is clamped to 0..max for that key. For example, sick 2 plus 5 with a max of 3
        // gives 3, and hp 10 minus 30 gives 0.
        this.liveParas[type] += value;
        if (this.liveParas[type] < 0)
        {
            this.liveParas[type] = 0;
        }
        else if (this.liveParas[type] > this.liveParasMax[type])
        {
            this.liveParas[type] = this.liveParasMax[type];
        }
        // Logs the name, the stat, the requested change and the clamped result.
        Watchdog.Log(this.name + "\t" + type.ToString() + "\t" + value + "\t" + this.liveParas[type]);
    }

    public virtual void Clear()
    {
        // chatBullel exists only after initChat, hence the null check. battleController and
        // fairyActionController are used without checks, so Clear needs an object built by a
        // constructor that set them.
        if (chatBullel != null)
        {
            chatBullel.Clear();
        }
        this.battleController.Clear();
        if (bloodWidget!=null)
        {
            // A widget flagged isDestory is destroyed along with this fairy; otherwise it is only
            // hidden and stays alive.
            if (bloodWidget.isDestory)
            {
                GameObject.Destroy(this.bloodWidget.gameObject);
            }
            else
            {
                bloodWidget.Hide();
            }
        }
        GameObject.Destroy(this.fairyActionController.gameObject);
    }
}
