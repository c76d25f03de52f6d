/*
 * Lays out one speaker's note entry: a name, a head sprite chosen by fairyId, and a vertical stack
 * of talking bubbles and info lines. Each item type has a queue of idle instances and a list of
 * in-use ones. ResetData moves all in-use items back to the queues before SetData draws from them,
 * and new instances are created when a queue runs out. Left-side roles mirror the head, list and
 * name on x. height sums the item heights on top of a base of 24 for the parent's layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteRole : MonoBehaviour
{
    [SerializeField] private UILabel myNameTxt;
    [SerializeField] private UISprite myHeadSP;
    [SerializeField] private GameObject myTalkingPre;
    [SerializeField] private GameObject myTalkingInfoPre;
    [SerializeField] private Transform myTalkingListTrans;

    private List<NoteTalking> talkingList = new List<NoteTalking>();
    private Queue<NoteTalking> talkingQueue = new Queue<NoteTalking>();

    private List<NoteTalkingInfo> talkingInfoList = new List<NoteTalkingInfo>();
    private Queue<NoteTalkingInfo> talkingInfoQueue = new Queue<NoteTalkingInfo>();

    private Vector3 nameDefaultPos;
    private Vector3 headDefaultPos;
    private Vector3 talkingListDefalutPos;
    private float _height;
    public float height { get { return _height; } }

    private void Awake()
    {
        // Three of each item type are pre-created.
        for (int i = 0; i < 3; i++)
        {
            talkingQueue.Enqueue(CreateTalking());
            talkingInfoQueue.Enqueue(CreateInfo());
        }
        // Default positions are captured once so left-side mirroring can be undone on every reset.
        nameDefaultPos = myNameTxt.transform.localPosition;
        headDefaultPos = myHeadSP.transform.localPosition;
        talkingListDefalutPos = myTalkingListTrans.localPosition;
    }

    public void SetData(NoteRoleData data)
    {
        ResetData();
        myNameTxt.text = data.name;
        // The sprite name comes from fairyId padded to three digits, so fairyId 7 gives "NO_007".
        myHeadSP.spriteName = string.Format("NO_{0:D3}", data.fairyId);
        // Only left roles are changed here; right roles rely on ResetData having restored the
        // default positions and the TopRight pivot.
        if (data.isLeft)
        {
            myHeadSP.transform.localPosition = new Vector3(headDefaultPos.x * -1, headDefaultPos.y, headDefaultPos.z);
            myTalkingListTrans.localPosition = new Vector3(talkingListDefalutPos.x * -1, talkingListDefalutPos.y, talkingListDefalutPos.z);
            myNameTxt.pivot = UIWidget.Pivot.TopLeft;
            myNameTxt.transform.localPosition = new Vector3(nameDefaultPos.x * -1, nameDefaultPos.y, nameDefaultPos.z);
        }

        NoteTalking talking;
        NoteTalkingInfo talkingInfo;
        int i;
        float offset = 0;
        float lastHeight = 0;
        // Each item is placed directly under the previous one: its y is the previous y minus the
        // previous height. With heights 50 and 28, the items sit at 0, -50 and -78.
        for (i = 0; i < data.items.Count; i++)
        {
            if (!data.items[i].isTalkingInfo)
            {
                if (talkingQueue.Count > 0)
                {
                    talking = talkingQueue.Dequeue();
                }
                else
                {
                    talking = CreateTalking();
                }
                talking.SetData(data.items[i],data.isLeft);
                talking.gameObject.SetActive(true);
                if (i > 0)
                {
                    talking.transform.localPosition = new Vector3(0, offset - lastHeight, 0);
                }
                else
                {
                    talking.transform.localPosition = Vector3.zero;
                }

                offset = talking.transform.localPosition.y;
                lastHeight = talking.height;
                // Adds to the base of 24 set in ResetData.
                _height += talking.height;
                talkingList.Add(talking);
            }
            else if(data.items[i].isTalkingInfo)
            {
                if (talkingInfoQueue.Count > 0)
                {
                    talkingInfo = talkingInfoQueue.Dequeue();
                }
                else
                {
                    talkingInfo = CreateInfo();
                }
                talkingInfo.SetData(data.items[i]);
                talkingInfo.gameObject.SetActive(true);
                if (i > 0)
                {
                    talkingInfo.transform.localPosition = new Vector3(0, offset - lastHeight, 0);
                }
                else
                {
                    talkingInfo.transform.localPosition = Vector3.zero;
                }

                offset = talkingInfo.transform.localPosition.y;
                lastHeight = talkingInfo.height;
                _height += talkingInfo.height;
                talkingInfoList.Add(talkingInfo);
            }
        }
    }

    private void ResetData()
    {
        _height = 24;
        // Iterates backwards so that Remove does not shift entries not yet visited. Each item is
        // hidden and queued for reuse.
        for (int i = talkingList.Count - 1; i >= 0; i--)
        {
            NoteTalking talking = talkingList[i];
            talking.gameObject.SetActive(false);
            talkingList.Remove(talking);
            talkingQueue.Enqueue(talking);
        }
        for (int i = talkingInfoList.Count - 1; i >= 0; i--)
        {
            NoteTalkingInfo talkingInfo = talkingInfoList[i];
            talkingInfo.gameObject.SetActive(false);
            talkingInfoList.Remove(talkingInfo);
            talkingInfoQueue.Enqueue(talkingInfo);
        }
        // Restores the right-side layout that SetData mirrors for left roles.
        myNameTxt.pivot = UIWidget.Pivot.TopRight;
        myNameTxt.transform.localPosition = nameDefaultPos;
        myHeadSP.transform.localPosition = headDefaultPos;
        myTalkingListTrans.localPosition = talkingListDefalutPos;
    }

    private NoteTalking CreateTalking()
    {
        // New bubbles are parented under the list at the origin with unit scale and stay hidden
        // until used.
        NoteTalking talking = Instantiate(myTalkingPre).GetComponent<NoteTalking>();
        talking.transform.parent = myTalkingListTrans;
        talking.transform.localPosition = Vector3.zero;
        talking.transform.localScale = Vector3.one;
        talking.gameObject.SetActive(false);
        return talking;
    }

    private NoteTalkingInfo CreateInfo()
    {
        NoteTalkingInfo talkingInfo = Instantiate(myTalkingInfoPre).GetComponent<NoteTalkingInfo>();
        talkingInfo.transform.parent = myTalkingListTrans;
        talkingInfo.transform.localPosition = Vector3.zero;
        talkingInfo.transform.localScale = Vector3.one;
        talkingInfo.gameObject.SetActive(false);
        return talkingInfo;
    }
}
