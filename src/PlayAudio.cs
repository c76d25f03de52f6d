/*
 * Routes click, press-down and long-press callbacks on this object to their configured sound IDs
 * through Play.
 */
using UnityEngine;

public class PlayAudio : MonoBehaviour
{
    public SoundID clickSound;
    public SoundID pressSound;
    public SoundID longPressSound;

    public bool isEnable = true;

    public void SetEnable(bool b)
    {
        isEnable = b;
    }

    void OnClick()
    {
        Play(clickSound);
    }

    void OnPress(bool pressed)
    {
        // Release, with pressed false, plays nothing.
        if (pressed) Play(pressSound);
    }

    void OnLongPress()
    {
        Play(longPressSound);
    }

    void Play(SoundID soundId)
    {
    }
}
