/*
 * Plays a scripted comic or narrator sequence whose steps are read from a dictionary keyed by
 * consecutive ids starting at 1. init stores the steps and the finish callback and resets the
 * covers, tweens and music, and StartAnimate then shows step 1. Each step runs ShowComic →
 * FrameSetup, fades the black cover, types its text through the TypeText coroutine and advances
 * through BlackOutScreen, either after the step's duration or on a click routed to ShowNextImage.
 * The flags isTurning, canClickNextStep and canAnimate, together with chatIndex, gate those clicks
 * and transitions. The first missing id ends the sequence and calls onFinish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ComicViewController : MonoBehaviour {
    /// <summary>
    /// Static, so it is shared by every instance; init sets it and the end of the sequence resets
    /// it to false.
    /// </summary>
    public static bool WinterMode = false;
    public Transform T_comicContainer;
    public UITexture UIT_comicTexture;
    public Transform T_narratorContainer;
    public UILabel UIL_narrator;
    public UIWidget UIW_blackCover;
    public UIWidget UIW_narratorContainer;
    public UIWidget UIW_textureContainer;
    public UIWidget UIW_textureChatBox;
    public UILabel UIL_textureChatBox;
    public UITexture UIT_switchImage;
    public WinterController winter;
    private ComicData currentComic;
    private int currentStepId;
    private bool canClickNextStep;
    private AudioSource audioSource;
    /// <summary>
    /// Local position of the chat box for each image id; FrameSetup falls back to (349, -249, 0)
    /// for ids not listed here.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, Vector3> textLocationDic = new Dictionary<string, Vector3>
    {
        { "end0003", new Vector3(-158f, 218f, 0f) },
        { "end0202", new Vector3(-34f, -228f, 0f) },
        { "end0802", new Vector3(-34f, -228f, 0f) },
        { "end0004", new Vector3(-253f, -200f, 0f) },
        { "end0001", new Vector3(312f, -231f, 0f) },
    };
    private float shakeAmount = 20f;
    /// <summary>
    /// True while text is being typed or a transition is running; ShowNextImage ignores clicks
    /// until TypeText clears it.
    /// </summary>
    private bool isTurning = true;
    /// <summary>
    /// Index of the '#'-separated segment of the current chat message that is being shown.
    /// </summary>
    private int chatIndex;
    /// <summary>
    /// Collects the sound-effect sources that ShowComic starts, so that StopAllMusic can fade them
    /// all and then clear the list.
    /// </summary>
    private List<AudioSource> audioSourceList = new List<AudioSource>();
    public float narratorTypeSpeed = 0.05f;
    private string stringToBeType;
    public bool canAnimate;
    public UISprite background;
    public GameObject myArrowTip1;
    public GameObject myArrowTip2;
    public Dictionary<int, ComicData> comicDataDic = new Dictionary<int,ComicData>();
    private Action onFinish;
    /// <summary>
    /// Call before StartAnimate. Stretches the background 20 units past MainUI on each side, makes
    /// the chat box invisible and the black cover opaque, stops pending tweens and starts the given
    /// BGM.
    /// </summary>
    public void init(Dictionary<int, ComicData> _comicDataDic, Action _onFinish, string bgmName = "", bool isWintermode = false)
    {
        WinterMode = isWintermode;
        this.comicDataDic = _comicDataDic;
        this.onFinish = _onFinish;        

        background.SetAnchor(MainUI.instance.gameObject.transform);
        background.topAnchor.absolute = 20;
        background.leftAnchor.absolute = -20;
        background.rightAnchor.absolute = 20;
        background.bottomAnchor.absolute = -20;
        background.updateAnchors = UIRect.AnchorUpdate.OnUpdate;

        UIW_textureChatBox.alpha = 0;
        UIW_blackCover.alpha = 1;
        canAnimate = true;
        audioSourceList = new List<AudioSource>();
        iTween.Stop(UIW_blackCover.gameObject);
        iTween.Stop(UIT_switchImage.gameObject);
        iTween.Stop(UIW_textureChatBox.gameObject);
        iTween.Stop(UIW_blackCover.gameObject);  
        audioSource = AudioManager.PlayBGM(bgmName, true, true);
        if (WinterMode)
        {  
            winter.gameObject.SetActive(true);         
            winter.Init();            
        }
        else
        {
            winter.gameObject.SetActive(false);
        }

        // At least two steps are expected; with fewer it only logs an error, because everything
        // above has already run.
        if (comicDataDic.Count < 2)
        {
            Debug.LogError("Error!!! startGameComicDic data not correct!!!!!");
            return;
        }
    }
    /// <summary>
    /// Outside winter mode, step 1 appears after a 3-second delay; in winter mode it appears at
    /// once.
    /// </summary>
    public void StartAnimate()
    {
        isTurning = true;
        chatIndex = 0;
        myArrowTip1.SetActive(false);
        myArrowTip2.SetActive(false);
        if (WinterMode)
        {
            ShowComic(1);
        }
        else
        {
            Timer.DelayTrigger(3,delegate()
            {
                ShowComic(1);
            }, false);
        }
    }
    /// <summary>
    /// Preloads the first sound effect of every step that names one, so later plays don't load the
    /// clip mid-sequence.
    /// </summary>
    public void PreloadAllMusic()
    {
        foreach (var pair in comicDataDic)
        {
            if (pair.Value.sfx1 != null && pair.Value.sfx1 != string.Empty)
            {
                ResourcesManager.PreloadAudioClip(AudioChannel.GetSoundPath(pair.Value.sfx1));
            }
        }
    }

    /// <summary>
    /// Fades out the BGM source, then tweens a value from 1 to 0 and writes it into the volume of
    /// every collected effect source, skipping destroyed ones. The list is cleared when the tween
    /// ends.
    /// </summary>
    public void StopAllMusic()
    {
        AudioManager.instance.GetChannel(AudioManager.ChannelID.BGM).FadeStop(audioSource);
        TweenTool.ITweenValueTo(AudioManager.instance.gameObject, "Tween" + AudioManager.instance.gameObject.GetInstanceID(), 1, 0, 1, 0, iTween.LoopType.none, iTween.EaseType.linear,
            obj =>
            {
                if (audioSourceList.Count > 0)
                {
                    foreach (AudioSource source in audioSourceList)
                    {
                        if (source != null)
                            source.volume = (float)obj;
                    }
                }
            },
            end =>
            {
                audioSourceList.Clear();
            }
        );
    }
    /// <summary>
    /// Moves the comic texture every 0.01 s for length seconds at a scale of 1.2. The scale hides
    /// the edges while the texture moves, and StopShake restores position and scale.
    /// </summary>
    public void Shake(float amt, float length)
    {
        shakeAmount = amt;
        InvokeRepeating("DoShake", 0, 0.01f);
        Invoke("StopShake", length);
        UIT_comicTexture.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
    }


    public void DoShake()
    {
        if (shakeAmount > 0)
        {
            Vector3 pos = UIT_comicTexture.transform.localPosition;

            // Random offset in [-shakeAmount, shakeAmount); with shakeAmount 5 each call moves by
            // up to ±5 units per axis. It adds to the current position, so offsets build up until
            // StopShake resets to zero.
            float quakeAmt = UnityEngine.Random.value * shakeAmount * 2 - shakeAmount;
            float quakeAmtY = UnityEngine.Random.value * shakeAmount * 2 - shakeAmount;
            pos.x += quakeAmt; // can also add to x and/or z
            pos.y += quakeAmtY;

            UIT_comicTexture.transform.localPosition = pos;
        }
    }


    void StopShake()
    {
        CancelInvoke("DoShake");
        UIT_comicTexture.transform.localPosition = Vector3.zero;
        UIT_comicTexture.transform.localScale = Vector3.one;
    }
    // 设置显示
    void FrameSetup()
    {
        // A step with an image id shows the picture, and optionally a chat box and a switch image;
        // a step without one shows only the narrator panel.
        if (!string.IsNullOrEmpty(currentComic.imageId))
        {
            UIT_comicTexture.transform.localPosition = new Vector3(0, 0, 0);
            UIT_comicTexture.mainTexture = Resources.Load(string.Format("Texture/ComicView/{0}", currentComic.imageId)) as Texture;

            UIW_textureChatBox.alpha = 0;
            if (currentComic.chatMessage != null && currentComic.chatMessage != string.Empty)
            {
                if (!string.IsNullOrEmpty(currentComic.imageId))
                {
                    UIL_textureChatBox.text = string.Empty;
                    // The text is not shown here; it is kept for TypeText to type once the cover
                    // fade ends.
                    stringToBeType = currentComic.chatMessage;
                    if (textLocationDic.ContainsKey(currentComic.imageId))
                    {
                        UIW_textureChatBox.gameObject.transform.localPosition = textLocationDic[currentComic.imageId];
                    }
                    else
                    {
                        UIW_textureChatBox.gameObject.transform.localPosition = new Vector3(349, -249, 0);
                    }
                }
                else
                {
                    UIL_textureChatBox.text = currentComic.chatMessage;
                }

            }

            UIW_narratorContainer.alpha = 0;
            UIW_textureContainer.alpha = 1;
            UIT_switchImage.alpha = 0;
            UIT_switchImage.gameObject.SetActive(true);
            // A non-zero nextImageId loads a second texture from a different folder, which
            // ShowSwitchImage fades in later.
            if (currentComic.nextImageId != 0)
            {
                UIT_switchImage.mainTexture = Resources.Load(string.Format("Texture/StartGameComic/{0}", currentComic.nextImageId)) as Texture;
            }
            if (currentComic.shake != 0)
            {
                // Any non-zero shake value gives the same fixed shake: amplitude 5 for 6 seconds.
                Shake(5, 6);
            }
        }
        else
        {
            UIL_narrator.text = string.Empty;
            UIW_textureContainer.alpha = 0;
            UIW_narratorContainer.alpha = 1;
            stringToBeType = currentComic.chatMessage;
        }
    }

    /// <summary>
    /// Does nothing once canAnimate is false, so a step can't restart after the sequence has ended.
    /// </summary>
    private void ShowComic(int stepId)
    {
        if (!canAnimate)
        {
            return;
        }

        if (WinterMode)
        {
            // In winter mode the sequence halts without calling onFinish when no characters remain
            // or the lead character is dead.
            if (GameManager.instance.user.chas.Count == 0 || !GameManager.instance.user.LeadCha.isAlive)
            {
                return;
            }
        }
        currentStepId = stepId;
        if (comicDataDic.ContainsKey(currentStepId))
        {
            currentComic = comicDataDic[currentStepId];

            FrameSetup();
            float fromValue = 0, toValue = 0;

            // Image steps pass 1 and 1 to the cover tween; narrator steps pass 0 and 0.
            if (!string.IsNullOrEmpty(currentComic.imageId))
            {
                fromValue = 1;
                toValue = 1;
            }

            //Play Audio 1
            if (currentComic.sfx1 != null && currentComic.sfx1 != string.Empty)
            {
                // The first sound effect starts delay1 seconds after the step begins and fades out
                // duration1 seconds after it starts. Its source is kept so StopAllMusic can
                // silence it.
                Timer.DelayTrigger(currentComic.delay1, delegate()
                {
                    AudioSource tempsource = AudioManager.FadeIn(currentComic.sfx1, gameObject, delegate () {}, loop: false);
                    audioSourceList.Add(tempsource);
                    Timer.DelayTrigger(currentComic.duration1, delegate()
                    {
                        AudioManager.FadeOut(gameObject, tempsource, delegate() { }, 1f);
                    }, false);
                }, false);
            }

            if (WinterMode)
            {
                winter.OnTriggerNight(stepId);
            }
            TweenTool.ITweenValueTo(UIW_blackCover.gameObject, "ReduceBlack" + UIW_blackCover.gameObject.GetInstanceID(), 1, 0, fromValue, toValue, iTween.LoopType.none, iTween.EaseType.linear,
                (alpha) =>
                {
                    UIW_blackCover.alpha = (float)alpha;
                },
                (end) =>
                {

                    if (currentComic.audioName != string.Empty && !string.IsNullOrEmpty(currentComic.audioName))
                    {
                        AudioManager.PlaySFX(currentComic.audioName, false, false);
                    }                    

                    if (WinterMode)
                    {
                        winter.OnTriggerNoon(stepId);                    
                    }

                    // With a switch image, the chat box is faded in by ShowSwitchImage rather than
                    // typed. The 2 seconds added to duration cover its 1-second delay and the two
                    // 0.5-second fades.
                    if (currentComic.nextImageId != 0)
                    {
                        Timer.DelayTrigger(1, delegate()
                        {
                            ShowSwitchImage();
                        }, false);
                        currentComic.duration += 2;
                    }
                    else if (currentComic.chatMessage != null && currentComic.chatMessage != string.Empty)
                    {
                        UIW_textureChatBox.alpha = 1;
                        StopCoroutine("TypeText");
                        StartCoroutine("TypeText");
                    }
                    // A positive duration advances on its own after that many seconds. Otherwise
                    // clicks advance one second after the fade, via canClickNextStep in
                    // ShowNextImage.
                    if (currentComic.duration > 0)
                    {
                        Timer.DelayTrigger(currentComic.duration, delegate()
                        {
                            BlackOutScreen(currentStepId + 1);
                        }, false);
                    }
                    else
                    {
                        Timer.DelayTrigger(1, () => { canClickNextStep = true; }, false);
                    }
                }
            );

        }
        else
        {
            // The first id not in the dictionary ends the sequence: 2 seconds later winter mode is
            // reset and onFinish runs.
            Timer.DelayTrigger(2f,delegate () {
                WinterMode = false;
                onFinish();
            },false);
            canAnimate = false;
        }
    }

    /// <summary>
    /// Click handler. For "A#B#C", clicks move chatIndex from 0 to 1 to 2 and retype each segment.
    /// Once the last segment is shown, a click moves to the next step, but only when
    /// canClickNextStep is set.
    /// </summary>
    public void ShowNextImage()
    {
		if (isTurning)
        {
            return;
        }
        if (currentComic == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(currentComic.chatMessage))
        {
            return;
        }
        string[] chatMessageArray = currentComic.chatMessage.Split('#');
        if (chatIndex < chatMessageArray.Length - 1)
        {
            isTurning = true;
            myArrowTip1.SetActive(false);
            myArrowTip2.SetActive(false);
            chatIndex++;
            UIL_textureChatBox.text = string.Empty;
            UIL_narrator.text = string.Empty;
            StopCoroutine("TypeText");
            StartCoroutine("TypeText");
        }
		else if (canClickNextStep)
		{
			isTurning = true;
			myArrowTip1.SetActive(false);
			myArrowTip2.SetActive(false);
			BlackOutScreen(currentStepId + 1);
		}
    }
	
    /// <summary>
    /// Fades the switch image in and then fades in the chat box, each through a 0.5 tween.
    /// </summary>
    private void ShowSwitchImage()
    {
        TweenTool.ITweenValueTo(UIT_switchImage.gameObject, "ReduceBlack" + UIT_switchImage.gameObject.GetInstanceID(), 0, 1, 0.5f, 0.5f, iTween.LoopType.none, iTween.EaseType.linear,
            (alpha) =>
            {
                UIT_switchImage.alpha = (float)alpha;
            },
            (end) =>
            {
                ShowTextureChatBox();

            }
        );
    }
    private void ShowTextureChatBox()
    {
        TweenTool.ITweenValueTo(UIW_textureChatBox.gameObject, "ReduceBlack" + UIW_textureChatBox.gameObject.GetInstanceID(), 0, 1, 0.5f, 0.5f, iTween.LoopType.none,iTween.EaseType.linear,
            (alpha) =>
            {
                UIW_textureChatBox.alpha = (float)alpha;
            },
            (end) =>
            {
            }
        );
    }
    /// <summary>
    /// Clearing canClickNextStep first stops a second click from starting another transition while
    /// the cover fades in. When the fade ends, chatIndex resets and the next id is shown.
    /// </summary>
    private void BlackOutScreen(int nextStepId)
    {
        canClickNextStep = false;
        TweenTool.ITweenValueTo(UIW_blackCover.gameObject, "ReduceBlack" + UIW_blackCover.gameObject.GetInstanceID(), 0, 1, 1, 0, iTween.LoopType.none, iTween.EaseType.linear,
            (alpha) =>
            {
                UIW_blackCover.alpha = (float)alpha;
            },
            (end) =>
            {
                chatIndex = 0;
                ShowComic(nextStepId);
            }
        );
    }
    private IEnumerator TypeText()
    {
        // Types only the segment at chatIndex, one character every narratorTypeSpeed seconds, into
        // both labels.
        string[] strArr = Common.QuotationMark(currentComic.chatMessage).Split('#');

        if (chatIndex < strArr.Length)
        {
            string str = strArr[chatIndex];
            string temp = string.Empty;
            for (int i = 0, length = str.ToCharArray().Length; i < length; i++)
            {
                temp = str[i].ToString();
                //识别特殊字符[符号系统
                if(str[i] == '[')
                {
                    for (int j = i + 1; j < length; j++)
                    {
                        temp += str[j];
                        if (str[j] == ']')
                        {
                            i = j;
                            break;
                        }
                    }
                }
                UIL_textureChatBox.text += temp;
                UIL_narrator.text += temp;
                yield return new WaitForSeconds(narratorTypeSpeed);
            }
        }
        // Showing the arrows and clearing isTurning is what lets ShowNextImage accept the next
        // click.
        myArrowTip1.SetActive(true);
        myArrowTip2.SetActive(true);
        isTurning = false;
    }
}
