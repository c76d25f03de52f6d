/*
 * Owns one AudioChannel per ChannelID on a lazily created singleton, and gives the rest of the
 * game static shortcuts that send each kind of sound to its channel. Init builds the channels,
 * preloads common clips and restores the music and sound-effect switches from saved settings. The
 * toggles flip a switch, save it and reapply the channel volumes. ChooseDayAudioData picks the
 * day's music and ambient loop and stores them on the user, where ExecuteDayAudio reads them to
 * play.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class AudioManager : MonoBehaviour
{
    public enum ChannelID
    {
        BGM,
        SFX,
        ENV,
        BSFX,
        ANIMAL
     }


    public enum FadeState
    {
        None,
        FadingIn,
        FadingOut
    }

    private static AudioManager _instance = null;

    private bool initialized = false;

    public bool isMusicOn = true;
    public bool isSoundEffectOn = true;

    public AudioListener audioListener;

    Dictionary<ChannelID, AudioChannel> channels = new Dictionary<ChannelID, AudioChannel>();

    public List<SoundID> preLoadList = new List<SoundID>
    {
        SoundID.House_build_finish,
        SoundID.House_build_on_process,
        SoundID.UI_open,
        SoundID.UI_close,
        SoundID.SFX_1,
        SoundID.SFX_2,
        SoundID.SFX_3,
        SoundID.SFX_4,
        SoundID.SFX_5,
        SoundID.SFX_6,
        SoundID.SFX_7
    };


    public static AudioSource animatingAudio;

    /// <summary>
    /// Obtain the singleton instance of the audio manager.
    /// </summary>
    public static AudioManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject audioManager = new GameObject("[AudioManager]");
                _instance = audioManager.AddComponent<AudioManager>();
                // Init runs right after AddComponent, so the channels exist before any caller uses
                // the instance.
                _instance.Init();
            }

            return _instance;
        }

    }

    //Setting

    public void ToggleMusicSetting()
    {
        isMusicOn = !isMusicOn;
        RefreshVolumnSettings();
    }

    public void ToggleSoundEffect()
    {
        isSoundEffectOn = !isSoundEffectOn;
        RefreshVolumnSettings();
    }

    public void RefreshVolumnSettings()
    {
        // Each switch is saved, then applied as channel volumes. Sound effects on give SFX 0.5 and
        // ENV 1, music on gives BGM and BSFX 1, and off gives 0. The ANIMAL channel is not changed
        // here.
        if (!isSoundEffectOn)
        {
            SerializeData.instance.SaveReach("isSoundEffectOn","false");

            channels[ChannelID.SFX].volume = 0;
            channels[ChannelID.ENV].volume = 0;
        }
        else
        {
            SerializeData.instance.SaveReach("isSoundEffectOn");
            channels[ChannelID.SFX].volume = 0.5f;
            channels[ChannelID.ENV].volume = 1;
        }

        if(!isMusicOn)
        {
            SerializeData.instance.SaveReach("isMusicOn", "false");

            channels[ChannelID.BGM].volume = 0;
            channels[ChannelID.BSFX].volume = 0;
        }
        else
        {
            SerializeData.instance.SaveReach("isMusicOn");
            channels[ChannelID.BGM].volume = 1;
            channels[ChannelID.BSFX].volume = 1;

        }
    }

    public static void PreloadClip(SoundID soundId)
    {
        ResourcesManager.PreloadAudioClip(AudioChannel.GetSoundPath(soundId));
    }

	public static AudioSource PlaySFX(SoundID soundId, float overrideVolume = 0F) {
		// With effects off the override is forced to 0, so PlayOnce falls back to the SFX channel
		// volume, which the settings have set to 0.
		if (!instance.isSoundEffectOn) {
			overrideVolume = 0;
		}
		return instance.GetChannel(ChannelID.SFX).PlayOnce(soundId, overrideVolume);
	}

    public static AudioSource PlaySFX(string name, bool loop = false, bool isFadeIn = false)
    {
        return instance.GetChannel(ChannelID.SFX).PlayAudio(name, loop, isFadeIn);
    }

    /// <summary>
    /// In RefreshVolumnSettings, BSFX follows the music switch, so these sounds are muted with the
    /// music.
    /// </summary>
    public static AudioSource PlayBSFX(string name, bool loop = false, bool isFadeIn = false)
    {
        return instance.GetChannel(ChannelID.BSFX).PlayAudio(name, loop, isFadeIn);
    }

    public static AudioSource LoopSfx(SoundID soundId, bool isFadeIn = false)
    {
        return LoopSfx(soundId.ToString(), isFadeIn);
    }

    public static AudioSource LoopSfx(string soundId, bool isFadeIn = false)
    {
        return instance.GetChannel(ChannelID.SFX).PlayLoop(soundId, isFadeIn); 
    }


    /// <summary>
    /// ENV is not single-source, so the repeat check in PlayLoop does not apply and the same loop
    /// can run on two sources.
    /// </summary>
    public static AudioSource LoopEnv(SoundID soundId, bool isFadeIn = false)
    {
        return instance.GetChannel(ChannelID.ENV).PlayLoop(soundId, isFadeIn);
    }

    public static AudioSource PlayENV(SoundID soundId)
    {
        return instance.GetChannel(ChannelID.ENV).PlayOnce(soundId, 0);
    }

    public static AudioSource PlayENV(string name, bool loop = false, bool isFadeIn = false)
    {
        return instance.GetChannel(ChannelID.ENV).PlayAudio(name, loop, isFadeIn);
    }

    public static AudioSource PlayBGM(SoundID soundId)
    {
        // Whatever the BGM channel is playing fades out over 2 seconds while the new track starts.
        instance.GetChannel(ChannelID.BGM).Stop(true);

        return instance.GetChannel(ChannelID.BGM).PlayOnce(soundId, 0);
    }

    public static AudioSource LoopBGM(SoundID soundId, bool isFadeIn = false)
    {
        // Stop also resets the channel's loop id, so the single-source check does not ignore a
        // request for the same loop again.
        instance.GetChannel(ChannelID.BGM).Stop(true);
	
        return instance.GetChannel(ChannelID.BGM).PlayLoop(soundId, isFadeIn);
    }

    public static AudioSource PlayBGM(string name, bool loop = false, bool isFadeIn = false)
    {
        instance.GetChannel(ChannelID.BGM).Stop(true);

        return instance.GetChannel(ChannelID.BGM).PlayAudio(name, loop, isFadeIn);
    }

    public static AudioSource FadeIn(string name, GameObject gameObject, Action onComplete, bool loop = false)
    {
        if (gameObject != null)
        {
            // The override of 0 starts the clip silent. A tween named after this GameObject then
            // raises it from 0 to 1 over 1 second, and on completion runs onComplete and clears
            // animatingAudio. With a null gameObject nothing plays and null is returned.
            animatingAudio = instance.GetChannel(ChannelID.SFX).PlayAudio(0, name, loop);
            AudioSource fadingAudio = animatingAudio;
            if (animatingAudio != null)
            {
                TweenTool.ITweenValueTo(gameObject, "FadeInVolume" + gameObject.GetInstanceID(), 0, 1.0f, 1.0f, 0, iTween.LoopType.none, iTween.EaseType.linear,
                    delegate (object volume)
                    {
                        if (fadingAudio != null)
                        {
                            fadingAudio.volume = (float)volume;
                        }
                        else
                        {
                            Debug.LogError("audioSource not found!!");

                        }
                    },
                    delegate (object end)
                    {
                        onComplete();
                        animatingAudio = null;
                    }
                );
            }
            else
            {
                Debug.LogError("Sound effect not found: " + name);
            }
            return animatingAudio;
        }
        
        return null;
    }

    public static void FadeOut(GameObject gameObject, AudioSource audioSource, Action onComplete, float duration = 1.0f)
    {
        if (gameObject != null)
        {
            // Uses the same tween name as FadeIn for this GameObject and always starts from volume
            // 1. The source is only turned down, not stopped, before onComplete runs.
            TweenTool.ITweenValueTo(gameObject, "FadeInVolume" + gameObject.GetInstanceID(), 1.0f, 0, duration, 0, iTween.LoopType.none, iTween.EaseType.linear,
                    delegate (object volume)
                    {
                        if (audioSource != null)
                        {
                            audioSource.volume = (float)volume;
                        }
                    },
                    delegate (object end)
                    {
                        onComplete();
                    }
                );
        }
    }

    public void Init()
    {
        if (initialized)
            return;

        audioListener = gameObject.AddComponent<AudioListener>();

        //Initialize default channels.
        foreach (ChannelID value in Enum.GetValues(typeof(ChannelID)))
        {
            // BGM is the only single-source channel. Every channel starts at volume 1, and SFX is
            // then set to 0.5.
            CreateChannel(value, value == ChannelID.BGM, value == ChannelID.SFX ? 1.0f : 1.0f);
        }
        SetChannelVolume(ChannelID.SFX, 0.5f);

        initialized = true;

        //Preload SFX
        foreach (var sfx in preLoadList) {
            PreloadClip(sfx); 
        }

        // When the music key holds neither "true" nor "false", both switches default to on.
        // Otherwise each switch is on only when its own key reads "true".
        if (SerializeData.instance.GetValue("isMusicOn") != "true" && SerializeData.instance.GetValue("isMusicOn") !="false")
        {
            isMusicOn = true;
            isSoundEffectOn = true;
        }
        else
        {
            isMusicOn = SerializeData.instance.GetValue("isMusicOn") == "true" ? true : false;
            isSoundEffectOn = SerializeData.instance.GetValue("isSoundEffectOn") == "true" ? true : false;
        }

        RefreshVolumnSettings();

        Watchdog.Log("AudioManager", "**Initialized **");
    }

    /// <summary>
    /// Obtains the desired audio channel.
    /// </summary>
    /// <param name="channelId">Channel identifier.</param>
    /// <returns>The audio channel.</returns>
    public AudioChannel GetChannel(ChannelID channelId)
    {
        // The dictionary indexer throws for an id with no channel; Init creates one for every
        // ChannelID.
        return channels[channelId];
    }

    /// <summary>
    /// Sets the channel's volume.
    /// </summary>
    /// <param name="id">Channel identifier.</param>
    /// <param name="f">Set volume. Ranges from 0 to 1</param>
    public void SetChannelVolume(ChannelID id, float f)
    {
        GetChannel(id).volume = f;
    }

    public void StopAll()
    {
        foreach (AudioChannel channel in channels.Values)
        {
            // Music fades out; every other channel stops at once.
            if (channel == GetChannel(ChannelID.BGM)) {
                channel.Stop(true);
            } else {
                channel.Stop(false);
            }
        }
    }

    /// <summary>
    /// Internal method used to create a new AudioChannel.
    /// </summary>
    /// <returns>The newly created audio channel.</returns>
    /// <param name="channelId">Channel identifier.</param>
    /// <param name="isSingleSource">If set to <c>true</c> is single source.</param>
    /// <param name="defaultVolume">Default volume.</param>
    private AudioChannel CreateChannel(ChannelID channelId, bool isSingleSource = false, float defaultVolume = 1)
    {

        // A second channel for the same id throws instead of replacing the first.
        if (channels.ContainsKey(channelId))
        {
            throw new Exception("[AudioManager] Channel \"" + channelId + "\" already exists!");
        }

        channels.Add(channelId, AudioChannel.Create(gameObject, channelId.ToString(), isSingleSource));
        channels[channelId].volume = defaultVolume;
        return channels[channelId];
    }

    static bool isPlayDaySfx = false;

    public static void ChooseDayAudioData()
    {
        //背景和环境音
        GameManager.instance.user.ResetChooseSound();
        // Data is looked up for the day after currentDay; a missing entry makes the indexer throw.
        DayAudioData data =  GameDataManager.instance.dayAudioDic[GameManager.instance.currentDay+1];


        // On a day listed in chaDeathDay, the music is fixed to BGM_3 with bgmHour 8, ahead of the
        // day's list. An empty list leaves the reset choice as it is.
        if (GameManager.instance.user.chaDeathDay.Contains(GameManager.instance.user.currentDay))
        {
            GameManager.instance.user.dayBgm = "BGM_3";
            GameManager.instance.user.bgmHour = 8;
        }
        else if (data.bgmList.Count > 0)
        {
            GameManager.instance.user.dayBgm = data.bgmList[UnityEngine.Random.Range(0, data.bgmList.Count)];
            GameManager.instance.user.bgmHour = data.bgmHour;
        }



        if (data.sfxList.Count>0) {
            // The list is copied, so the winter edits never change the shared day data. After
            // winter, SFX_7 is added and the first SFX_1, SFX_2 and SFX_3 are removed: {SFX_1,
            // SFX_4} becomes {SFX_4, SFX_7} before one is picked at random.
            List <string> tempsfx = new List<string>(data.sfxList);
            if(GameManager.instance.user.isWinterAfter)
            {
                tempsfx.Add("SFX_7");
                if (tempsfx.Contains("SFX_1"))
                    tempsfx.Remove("SFX_1");
                if (tempsfx.Contains("SFX_2"))
                    tempsfx.Remove("SFX_2");
                if (tempsfx.Contains("SFX_3"))
                    tempsfx.Remove("SFX_3");
            }
            GameManager.instance.user.daySfx = tempsfx[UnityEngine.Random.Range(0, tempsfx.Count)];
            GameManager.instance.user.sfxHour = data.sfxHour;
        }

        isPlayDaySfx = false;
    }
    public static void ExecuteDayAudio()
    {

        // Nothing starts in the last hour of the day.
        if (GameManager.instance.isLastHour()) {
            return;
        }

        if (GameManager.instance.user.dayBgm != string.Empty)
        {
            AudioManager.PlayBGM(GameManager.instance.user.dayBgm);
            DayAudioData data = GameDataManager.instance.dayAudioDic[GameManager.instance.currentDay];
            // The ambient loop fades in on BSFX only when not exploring. A day with no music still
            // gets its loop through the branch below.
            if (!GameManager.instance.exploreController.isExplore)
                instance.GetChannel(ChannelID.BSFX).PlayLoop(GameManager.instance.user.daySfx, true);
        }
        else if(GameManager.instance.user.daySfx != string.Empty)
        {


            if (!GameManager.instance.exploreController.isExplore)
                instance.GetChannel(ChannelID.BSFX).PlayLoop(GameManager.instance.user.daySfx, true);
            
        }
    }



    public void Clear()
    {
        isPlayDaySfx = false;
        StopAll();
    }
}
