/*
 * Plays clips from the Audio path through two pools of AudioSources on one GameObject. One-shot
 * and PlayAudio sounds rotate through a ring of 30 sources, so a new play reuses the source picked
 * 30 requests earlier and stops what it was playing. Loops take an idle source from a second list
 * that grows on demand; on a single-source channel they always take its first source. The channel
 * volume is pushed into every source of both pools, and the fade methods move it with 2 second
 * iTween tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioChannel : MonoBehaviour
{
    private float _volume = 1;
    /// <summary>
    /// Sources used for loops; Pause and Resume touch only this list.
    /// </summary>
    public List<AudioSource> sources = new List<AudioSource>();
    /// <summary>
    /// Ring of 30 sources, filled on first use, for one-shot and PlayAudio sounds.
    /// </summary>
    List<AudioSource> sources_turns = new List<AudioSource>();
    public bool isSingleSource = false;

    /// <summary>
    /// Holds the last loop started by SoundID; Stop resets it to NONE.
    /// </summary>
    private SoundID curLoopSoundId;

    private int curIndex = 0;

    /// <summary>
    /// Volume saved by FadePause, restored by FadeResume, or restored at once by Stop.
    /// </summary>
    private float _volumeBeforeFade;
    private bool isFadePaused;


    public static bool enableDebug = false;

    public float volume
    {
        get { return _volume; }
        set
        {
            // Values are clamped to 0..1, so setting 1.5 stores and applies 1.
            _volume = Mathf.Clamp01(value);

            foreach (var source in sources)
            {
                source.volume = _volume;
            }

            foreach(var source in sources_turns)
            {
                source.volume = _volume;
            }
        }
    }

    public static AudioChannel Create(GameObject parentGO, string channelName = null, bool isSingleSource = false)
    {
        GameObject go = new GameObject("[AudioChannel]" + (channelName != null ? " " + channelName : string.Empty));
        go.transform.parent = parentGO.transform;

        AudioChannel channel = go.AddComponent<AudioChannel>();
        channel.isSingleSource = isSingleSource;
        return channel;
    }

    public AudioSource PlayAudio(string name, bool loop = false, bool isFadeIn = false)
    {
        return PlayAudio(false, 0, name, loop, isFadeIn);
    }

    public AudioSource PlayAudio(int volume, string name, bool loop = false, bool isFadeIn = false)
    {
        return PlayAudio(true, volume, name, loop, isFadeIn);
    }

    /// <summary>
    /// The source is taken from the ring before the clip loads, so a missing clip still advances
    /// the ring. A fade-in starts the source at 0 and tweens it to the target volume over 2
    /// seconds. Otherwise the override, if flagged, replaces the channel volume.
    /// </summary>
    public AudioSource PlayAudio(bool isOverrideVolume, int overrideVolume, string name, bool loop = false, bool isFadeIn = false)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        AudioSource source = GetAudioSourceInTurn();

        string path = GetSoundPath(name);
        AudioClip clip = ResourcesManager.LoadAudioClip(path);
        if (clip == null)
        {
            return null;
        }
        if(enableDebug)
        Debug.LogError("soundId : " + name);
        if (source.clip != null)
        {
            source.Stop();
        }           

        source.loop = loop;
        source.clip = clip;

        if (isFadeIn)
        {
            source.volume = 0;
            FadePlay(source, isOverrideVolume ? overrideVolume : this.volume);
        }
        else
        {
            source.volume = isOverrideVolume ? overrideVolume : this.volume;
        }
        source.Play();
            

        return source;
    }

    public AudioSource PlayOnce(string soundId, float overrideVolume = 0)
    {
        AudioSource source = GetAudioSourceInTurn();

        AudioClip clip = ResourcesManager.LoadAudioClip(GetSoundPath(soundId));
        if (clip == null)
        {
            return null;
        }
        if (enableDebug)
            Debug.LogError("soundId : " + soundId);
        // A positive override wins; 0 or less means the channel volume is used.
        if (overrideVolume > 0)
        {
            source.volume = overrideVolume;
        } else
        {
            source.volume = volume;
        }

        source.clip = clip;
        // Stopping first cuts off whatever this ring slot was still playing, which PlayOneShot
        // alone would layer over.
        source.Stop();
        source.PlayOneShot(clip);

        return source;
    }

    public AudioSource PlayOnce(SoundID soundId, float overrideVolume = 0)
    {
        if (SoundID.NONE == soundId)
        {
            return null;
        }
        
        return PlayOnce(soundId.ToString(), overrideVolume);
    }

    public AudioSource PlayLoop(string soundId, bool isFadeIn = false)
    {

        AudioSource source = GetIdleAudioSource();

        AudioClip clip = ResourcesManager.LoadAudioClip(GetSoundPath(soundId));
        if (clip == null)
        {
            return null;
        }
       
        if (source.clip != null)
        {
            source.Stop();
        }

        source.loop = true;
        source.clip = clip;

        if (isFadeIn)
        {
            source.volume = 0;
            FadePlay(source, this.volume);
        }
        else
        {
            source.volume = this.volume;
        }
        source.Play();
        

        return source;
    }

    public AudioSource PlayLoop(SoundID soundId, bool isFadeIn = false)
    {

        if (SoundID.NONE == soundId)
        {
            return null;
        }

        if (enableDebug)
            Debug.LogError("soundId : " + soundId);

        // On a single-source channel, a repeat of the current loop returns null and leaves the
        // loop running.
        if (curLoopSoundId == soundId && isSingleSource)
        {
            return null;
        }

        curLoopSoundId = soundId;
        
        return PlayLoop(soundId.ToString(), isFadeIn);
    }

    /// <summary>
    /// For example, "UI_open" becomes "Audio/UI_open".
    /// </summary>
    public static string GetSoundPath(string name)
    {
        return string.Format("Audio/{0}", name);
    }

    public static string GetSoundPath(SoundID soundId)
    {
        return GetSoundPath(soundId.ToString());
    }

    AudioSource GetAudioSourceInTurn() {
        if (sources_turns.Count == 0)
        {
            // All 30 sources are added at once. The index wraps, so the 31st request (curIndex 30)
            // gets slot 30 % 30 = 0.
            for (int i = 0; i < 30; i++) {
                sources_turns.Add(gameObject.AddComponent<AudioSource>());
            }
        }

        int selectIndex = curIndex++ % sources_turns.Count;
        if (enableDebug)
            Debug.LogError("selectIndex : " + selectIndex);
        return sources_turns[selectIndex];
    }


    AudioSource GetIdleAudioSource()
    {
        AudioSource source = null;

        if (sources == null)
            sources = new List<AudioSource>();

        // Choice order: create the first source; reuse it on a single-source channel; otherwise
        // take the first source not playing; otherwise add one more. The chosen source gets the
        // channel volume.
        if (sources.Count == 0)
        {
            source = gameObject.AddComponent<AudioSource>();
            sources.Add(source);
        } else if (isSingleSource)
        {
            Debug.LogError("isSingleSource");
            source = sources.First();
        } else
        {      
            var query = sources.Where(source1 => !source1.isPlaying);
            if (query.Count() == 0)
            {
                source = gameObject.AddComponent<AudioSource>();
                sources.Add(source);
            }
            else
            {
                source = query.First();
            }
        }

        source.volume = volume;
        source.playOnAwake = false;
        return source;
    }

    public void Pause()
    {
        foreach (AudioSource source in sources)
        {
            source.Pause();
        }
    }

    public void Resume()
    {
        foreach (AudioSource source in sources)
        {
            source.UnPause();
        }
    }

    public void FadeResume()
    {
        if (!isFadePaused)
        {
            return;
        }
        // Ramps the channel volume from 0 back to the saved level over 2 seconds; the paused flag
        // clears on the first update.
        iTween.ValueTo(gameObject, new Hashtable() {
            { "name", "fadeResume" },
            { "from", 0f },
            { "to", _volumeBeforeFade },
            { "time", 2.0f },
            { "easetype", iTween.EaseType.linear },
            { "onupdate", new Action<object>((obj) => {
                    volume = (float)obj;
                    isFadePaused = false;
                }
            )}            
        });
    }

    public void FadePause(bool isTop = false, Action onComplete = null)
    {
        if (isFadePaused)
        {
            return;
        }
        // The flag is set before tweening, so a second call during the fade does nothing, and the
        // current volume is kept for FadeResume. With isTop, once faded out the channel is stopped
        // and the flag cleared, after onComplete has run.
        isFadePaused = true;
        _volumeBeforeFade = volume;
        iTween.ValueTo(gameObject, new Hashtable()
        {
            {"name", "fadePause"},
            { "from", _volumeBeforeFade },
            { "to", 0f },
            { "time", 2.0f },
            { "easetype", iTween.EaseType.linear },
            { "onupdate", new Action<object>((obj) => {
                    volume = (float)obj;
                }
            )},
            { "oncomplete", new Action<object>((obj) => {
                if (onComplete != null)
                {
                    onComplete();
                }
                if (isTop)
                {
                    Stop();
                    isFadePaused = false;
                }
            })}
        });
    }

    public void Stop(bool isFade = false)
    {
        curLoopSoundId = SoundID.NONE;
        foreach (AudioSource source in sources)
        {
            if (!source.isPlaying)
            {
                continue;
            }
            if (isFade)
            {
                FadeStop(source);
            } else
            {
                source.Stop();
            }
        }

        foreach (AudioSource source in sources_turns)
        {
            if (!source.isPlaying)
            {
                continue;
            }
            if (isFade)
            {
                FadeStop(source);
            }
            else
            {
                source.Stop();
            }
        }

        // If a fade-pause is running, its tween is stopped by name and the saved volume restored,
        // so the channel is not left silent.
        if (isFadePaused)
        {
            iTween.StopByName(gameObject, "fadePause");
            volume = _volumeBeforeFade;
            isFadePaused = false;
        }
    }

    public void FadeStop(AudioSource audio)
    {
        if (audio == null)
        {
            return;
        }

        // The tween runs on the source's own GameObject, which for pooled sources is this
        // channel's. The volume is left at 0 after stopping, but every play method sets the volume
        // again before playing.
        iTween.ValueTo(audio.gameObject, new Hashtable()
        {
            {"name", "FadeStop"},
            { "from", audio.volume },
            { "to", 0f },
            { "time", 2.0f },
            { "easetype", iTween.EaseType.linear },
            { "onupdate", new Action<object>((obj) => {
                audio.volume = (float) obj;
                })},
            { "oncomplete", new Action<object>((obj) => {
                    audio.Stop();
                })}
        });
        
    }

    public void FadePlay(AudioSource audio, float volume)
    {
        if (audio == null)
        {
            return;
        }
        
        // This only raises the volume over 2 seconds; the caller starts playback itself.
        iTween.ValueTo(audio.gameObject, new Hashtable()
        {
            {"name", "FadePlay"},
            { "from", 0 },
            { "to", volume },
            { "time", 2.0f },
            { "easetype", iTween.EaseType.linear },
            { "onupdate", new Action<object>((obj) => {
                audio.volume = (float) obj;
                })}
        });
    }
}
