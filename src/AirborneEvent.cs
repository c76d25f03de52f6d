/*
 * A day event that plays the "EVENT_supply" sound when built, completes itself as soon as it
 * starts, loads its prefab one second later, and answers a reward click with an AVP complaint.
 */
using UnityEngine;

public class AirborneEvent : DayLogicEvent
{
    public AirborneEvent(DayEventData data) : base(data)
    {
        this.data = data;
        prefabName = "SO_AirBorn";
        var audioSource = AudioManager.PlaySFX("EVENT_supply", false);
        audioSource.volume = 0.6f;
    }

    public override void OnStartEvent()
    {
        base.OnStartEvent();
        EventComplete();
        ProcessChaWarning();
        // signObj is only set when this timer fires.
        Timer.RunTimer(() =>
        {
            signObj = LoadPrefab(string.Empty).GetComponent<AirborneEventObject>().gameObject;
        }, 1f);
    }

    public override void OnClickGitReward()
    {
        GameManager.instance.user.complainManager.AttempAVPComplain(ComplainType.AVP_GitFlyReward, null);
    }
}
