/*
 * Furnace desk whose fire lasts for a timer that grows with each piece of fuel. AddFuel raises the
 * temperature, counts the wood and shows the small fire. From the fifth piece on it also shows the
 * big fire and the wood model. When the timer runs out, or a new day starts, the count resets and
 * the fire and model are hidden.
 */
using UnityEngine;

public class Furnace : Desk
{
    public EffectsController smallFire;
    public EffectsController bigFire;
    private GameObject mucai_M;
    private int woodCount = 0;
    private Timer timer;

    protected override void OnStart()
    {
        base.OnStart();
        // A child named SO_mucai_M must exist, or the lookup fails here.
        mucai_M = transform.Find("SO_mucai_M").gameObject;
        mucai_M.SetActive(false);
    }

    public void AddFuel(int value)
    {
        AudioManager.instance.GetChannel(AudioManager.ChannelID.SFX).PlayOnce("Scene_wood");
        GameManager.instance.temperature.ChangeTemperature(value);
        woodCount++;
        // The remaining time carries over. For example, 8 seconds left gives a new 28-second
        // timer, and the old timer is killed.
        float time = 20f;
        if (timer != null)
        {
            time += timer.timeleft;
            timer.Kill();
        }
        timer = Timer.RunTimer(gameObject, () =>
        {
            woodCount = 0;
            bigFire.Stop();
            smallFire.Stop();
            mucai_M.SetActive(false);
            // With the timer cleared, the next AddFuel starts again from 20 seconds.
            timer = null;
        }, time);


        smallFire.Play();
        if (woodCount >= 5)
        {
            AudioManager.PlaySFX("Scene_fireM");
            bigFire.Play();
            mucai_M.SetActive(true);
        }
        else
        {
            AudioManager.PlaySFX("Scene_fireS");
        }

        if (!GameManager.isGuideState)
        {
            GameAchievementManager.instance.CompleteAchivement("UseDesk_501");
        }
    }

    /// <summary>
    /// The override is empty, so the base end-of-action behaviour does not run for the furnace.
    /// </summary>
    protected override void DeskActionEnd()
    {

    }

    public override void StartDayAction()
    {
    }

    /// <summary>
    /// Puts out the fire at day start without calling the base method.
    /// </summary>
    public override void StartNewDay()
    {
        if (timer != null)
        {
            timer.Kill();
        }
        woodCount = 0;
        bigFire.Stop();
        smallFire.Stop();
        mucai_M.SetActive(false);
    }
}
