/*
 * Scene UI singleton that owns the black fade mask, the skip and death overlays, and the blood and
 * ice screen effects with their sounds. Awake sets the static instance and shows the mask at full
 * opacity. InitScene then creates and stops the heartbeat and cold sounds before showing the main
 * menu, so the effect methods find them ready. The blood effect falls back to the ice effect when
 * health recovers; both read the lead character and the temperature from GameManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainUI : MonoBehaviour
{
    /// <summary>
    /// True only while a timed mask fade runs; each tween's oncomplete resets it.
    /// </summary>
    public static bool isSettingMask;
    /// <summary>
    /// NGUI label color tags in RRGGBBAA form.
    /// </summary>
    public static string disableColor = "[C81919FF]";
    public static string normalColor = "[404459FF]";

    /// <summary>
    /// 气泡
    /// </summary>
    public Transform bubbleParent;

    /// <summary>
    /// 对话
    /// </summary>
    public Transform thinkParent;

    /// <summary>
    /// 精神力状态指示UI
    /// </summary>
    public Transform progressParent;


	/// <summary>
	/// 果实界面
	/// </summary>
	public Transform ripeItemWidget;
	
	/// <summary>
	/// 主界面
	/// </summary>
	public UIView homePageView;

	/// <summary>
	/// 搜刮界面
	/// </summary>
	public UIView exploreRecView;

	/// <summary>
	/// 死亡遮罩
	/// </summary>
	public GameObject DeathMask;

	/// <summary>
	/// 黑幕
	/// </summary>
	public UISprite startMask;

    public EscapeBtn escapeBtn;

    public UIWidget signWidget;

    public GuideWidget guide;

    public BoxCollider maskBox;

    private Action skipAction;
    public GameObject skip;
    

    private AudioSource bloodAudio;
    private AudioSource coldAudio;

    public static MainUI instance { get; protected set; }

    /// <summary>
    /// Temperature from the previous ShowIceEffect call; starting at 40 makes the first cold
    /// reading count as a drop, so the cold sound plays.
    /// </summary>
    private int lastDegree = 40;

    /// <summary>
    /// Set when low health fades out the BGM, so that it is resumed only once.
    /// </summary>
    private bool isPauseBgm = false;

    void Awake() {
        instance = this;

        instance.ShowStartMask();        
    }


    /// <summary>
    /// 初始化
    /// </summary>
    public void InitScene() {
        Watchdog.Log("InitScene");
        if (bloodAudio == null) {
            // The sounds are created once and stopped at once, so the effects can later play them,
            // stop them and set their volume without making new sources.
            bloodAudio = AudioManager.LoopSfx(SoundID.Screen_Heart);
            bloodAudio.Stop();
        }

        if (coldAudio == null) {
            coldAudio = AudioManager.PlaySFX(SoundID.Screen_Cold);
            coldAudio.Stop();
        }

        UIController.instance.Show<MainMenuView>();

    }

    /// <summary>
    /// 跳过动画
    /// </summary>
    /// <param name="action"></param>
    public void ShowSkip(Action action) {
        // The stored action runs once through OnClickSkip, which then hides the button.
        skipAction = action;
        skip.gameObject.SetActive(true);
    }

    public void HideSkip() {
        skipAction = null;
        skip.gameObject.SetActive(false);
    }

    public void ShowDeathMask() {
    	DeathMask.SetActive(true);
    }

    public void HideDeathMask() {
    	DeathMask.SetActive(false);
    }

    /// <summary>
    /// 渐现遮罩
    /// </summary>
    /// <param name="duration"></param>
    public void ShowStartMask(float duration = 0f, Action complete = null) {
        maskBox.enabled = true;
        // A zero duration sets full opacity and calls complete at once, without raising
        // isSettingMask.
        if (duration == 0f) {
            startMask.alpha = 1;
            if (complete != null) {
                complete();
            }

        } else {
            isSettingMask = true;
            startMask.alpha = 0f;
            iTween.ValueTo(startMask.gameObject, new Hashtable() {
                {"from",0f},
                {"to",1f},
                {"time",duration},
                {"onupdate",(Action<object>)((val)=>{
                    startMask.alpha = (float)val;
                })},
                {"oncomplete",(Action<object>)((obj)=>{
                    isSettingMask = false;
                    
                    if (complete != null) complete();
                })}
            });
        }

    }


    /// <summary>
    /// 渐隐遮罩
    /// </summary>
    /// <param name="duration"></param>
    public void HideStartMask(float duration = 0f, Action complete = null) {
        if (duration == 0f) {
            startMask.alpha = 0f;
            // The collider is switched off here at once; in the tweened branch it is switched off
            // only after complete runs, so input stays blocked during the fade.
            maskBox.enabled = false;
            if (complete != null) {
                complete();
            }
        } else {
            isSettingMask = true;
            startMask.alpha = 1;
            iTween.ValueTo(startMask.gameObject, new Hashtable() {
                {"from",1f},
                {"to",0f},
                {"time",duration},
                {"onupdate",(Action<object>)((val)=>{
                    startMask.alpha = (float)val;
                })},
                {"oncomplete",(Action<object>)((obj)=>{
                    isSettingMask = false;
                    if (complete != null) {
                        complete();
                    }
                    maskBox.enabled = false;
                })}
            });
        }
    }

    IEnumerator DelayHideBlackMask() {
        yield return new WaitForSeconds(2);
        HideStartMask(1f);
    }

    public void HideScreenEffect() {
        OverlayEffect.instance.HideAll();
    }

    /// <summary>
    /// 冰冷遮罩
    /// </summary>
    public void ShowIceEffect() {
        // At 15 hp or less the blood effect takes over, and no ice is shown.
        if (GameManager.instance.user.LeadCha.hp <= 15) {
            return;
        }

        if (GameManager.instance.temperature.degree > 10) {
            OverlayEffect.instance.HideAll();
            if (coldAudio != null) {
                coldAudio.Stop();
            }
            lastDegree = GameManager.instance.temperature.degree;
            return;
        }

        // At 5 degrees, alpha = 1 - 0.5 + 0.2 = 0.7; at 0 or below the result is clamped to 1.
        float alpha = 1f - GameManager.instance.temperature.degree / 10f + 0.2f;
        alpha = Math.Min(1f, alpha);
        OverlayEffect.instance.ShowIce(alpha);
        // The cold sound plays only when the temperature has dropped since the last call.
        if (lastDegree > GameManager.instance.temperature.degree) {
            AudioManager.PlaySFX(SoundID.Screen_Cold);
        }

        lastDegree = GameManager.instance.temperature.degree;
    }

    /// <summary>
    /// 代表遍布全身的破碎血条
    /// </summary>
    public void ShowBloodEffect() {
        // When the lead is dead or above 15 hp, an active overlay is cleared, the heartbeat is
        // stopped and the ice effect is checked again in its place.
        if (!GameManager.instance.user.LeadCha.isAlive || GameManager.instance.user.LeadCha.hp > 15) {
            if (OverlayEffect.instance.isShowingOverlayEffect) {
                OverlayEffect.instance.HideAll();
                if (bloodAudio != null) {
                    bloodAudio.Stop();
                }
                
                ShowIceEffect();
            }
            return;
        }
		        
		// At 6 hp, alpha = 1 - 0.4 + 0.3 = 0.9, which reaches 1 at 4.5 hp or below; the same value
		// sets the heartbeat volume.
		float alpha = 1f - GameManager.instance.user.LeadCha.hp / 15f + 0.3f;
		alpha = Math.Min(1f, alpha);
		OverlayEffect.instance.ShowBlood(alpha);
		bloodAudio.volume = alpha;
		if (!bloodAudio.isPlaying) {
			bloodAudio.Play();
		}
        
		// Below 10 hp the BGM fades out; it is resumed once when hp is back at 10 or more.
		if (GameManager.instance.user.LeadCha.hp < 10) {
		    AudioManager.instance.GetChannel(AudioManager.ChannelID.BGM).FadePause(false);
		    isPauseBgm = true;
		} else if (isPauseBgm) {
            AudioManager.instance.GetChannel(AudioManager.ChannelID.BGM).FadeResume();
            isPauseBgm = false;
		}
    }

    /// <summary>
    /// 探索时隐藏血光提示效果
    /// </summary>
    public void HideBloodForExplore() {
        // Acts only while exploring with a non-leading character and the lead at 15 hp or less.
        // The heartbeat is muted by volume rather than stopped, so ShowBloodEffect can restore it.
        if (GameManager.instance.exploreController.isExplore && !GameManager.instance.exploreController.cha.isLeading && GameManager.instance.user.LeadCha.hp <= 15) {
            bloodAudio.volume = 0;
            OverlayEffect.instance.HideAll();
        }
    }

    /// <summary>
    /// 强制关闭屏幕遮罩
    /// </summary>
    public void ForceHideScreenEffect() {
        // The null checks let this run before InitScene has created the sounds.
        if (bloodAudio != null) {
            bloodAudio.Stop();
        }
        if (coldAudio != null) {
            coldAudio.Stop();
        }
        OverlayEffect.instance.HideAll();
    }

    public void ResumeBlood() {
        ShowBloodEffect();
    }

    public void OnClickSkip() {
        if (skipAction != null) {
            skipAction();
        }
        skipAction = null;
        HideSkip();
    }
}
