/*
 * Guitar desk that plays a song chosen by its aim item when a character uses it at day start. The
 * guitar model shows only when no character is at the desk, and reappears when the action ends.
 */
using UnityEngine;

public class Guitar : Desk
{
    public GameObject guitarMode;

    public override void StartDayAction()
    {
        base.StartDayAction();

        if (currentCha != null && deskAimItem != null)
        {
            // For example, an item id of 3 gives the clip name "Item_guitarSong_3".
            string songName = SoundID.Item_guitarSong.ToString() + "_" + deskAimItem.id.ToString();
            AudioManager.PlaySFX(songName);
        }
        guitarMode.gameObject.SetActive(currentCha == null);
    }

    protected override void DeskActionEnd()
    {
        base.DeskActionEnd();
        guitarMode.gameObject.SetActive(true);
    }
}
