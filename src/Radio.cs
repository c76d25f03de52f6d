/*
 * Radio desk that plays a clip at day start: clip 1 at hour 8, and clip 2 at hour 20 when
 * Common.RandomHit(0.3f) returns true. The base day action is not called.
 */
using UnityEngine;

public class Radio : Desk
{
    public override void StartDayAction()
    {
        if (GameManager.instance.currentHour == 8)
        {
            AudioManager.PlaySFX(SoundID.Scene_Radio_1);
        }
        else if (GameManager.instance.currentHour == 20)
        {
            if (Common.RandomHit(0.3f))
            {
                AudioManager.PlaySFX(SoundID.Scene_Radio_2);
            }
        }
    }
}
