/*
 * Lays out a vertical list of note entries under a title. SetData first returns every entry shown
 * before to its pool. It then walks the data items in order, takes a pooled role or role-info
 * object for each one, fills it, and stacks it below the previous entry, whichever kind that was.
 * The accumulated height is exposed so callers can size or place the timeline. The pools start
 * with three of each kind in Awake and grow when empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteTimeLine : MonoBehaviour
{
    /// <summary>
    /// This is the vertical space between consecutive roles, which is also counted in the total
    /// height.
    /// </summary>
    private const float RoleGap = 5f;

    [SerializeField] private UILabel myTittleTxt;
    [SerializeField] private UILabel myJoinRoleNameTxt;
    [SerializeField] private GameObject myRolePre;
    [SerializeField] private GameObject myRoleInfoPre;
    [SerializeField] private Transform myRoleListTrans;

    /// <summary>
    /// Entries shown by the current SetData call; ResetData moves them back to the queue below,
    /// where they wait hidden for reuse.
    /// </summary>
    private List<NoteRole> roleList = new List<NoteRole>();
    private Queue<NoteRole> roleQueue = new Queue<NoteRole>();

    private List<NoteRoleInfo> roleInfoList = new List<NoteRoleInfo>();
    private Queue<NoteRoleInfo> roleInfoQueue = new Queue<NoteRoleInfo>();

    /// <summary>
    /// Total content height: 36 plus each entry's height and RoleGap, e.g. one 100-high item gives
    /// 36 + 100 + 5 = 141.
    /// </summary>
    private float _height;
    public float height { get { return _height; } }

    private void Awake()
    {
        // Warms both pools with three hidden instances each, so up to three of each kind can be
        // shown without instantiating.
        for (int i = 0; i < 3; i++)
        {
            roleQueue.Enqueue(CreateRole());
            roleInfoQueue.Enqueue(CreateRoleInfo());
        }
    }

    public void SetData(NoteTimeLineData data)
    {
        ResetData();
        myTittleTxt.text = "—— " + data.timeStr +" " + data.pointStr + " ——";

        // offset and lastHeight are shared by both entry kinds, so a role info placed after a role
        // is stacked below it just like another role.
        NoteRole role;
        NoteRoleInfo roleInfo;
        int i;
        float offset = 0;
        float lastHeight = 0;
        // With no items, nothing is placed and height stays at 36 from ResetData.
        for (i = 0; i < data.items.Count; i++)
        {
            if (!data.items[i].isRoleInfo)
            {
                if (roleQueue.Count > 0)
                {
                    role = roleQueue.Dequeue();
                }
                else
                {
                    // When the pool is empty a new instance is made; it is added to roleList and
                    // goes back to the queue on the next reset, so the pool keeps its largest
                    // size.
                    role = CreateRole();
                }
                role.SetData(data.items[i]);
                role.gameObject.SetActive(true);
                if (i > 0)
                {
                    // Each role sits below the previous one by its height plus RoleGap, e.g.
                    // heights 100 and 42 put the roles at y 0, -105 and -152.
                    role.transform.localPosition = new Vector3(0, offset - RoleGap - lastHeight, 0);
                }
                else
                {
                    role.transform.localPosition = Vector3.zero;
                }

                offset = role.transform.localPosition.y;
                // The height is read after SetData has filled the entry, and the next entry's
                // position depends on it.
                lastHeight = role.height;
                // The total starts at 36 from ResetData and adds height plus RoleGap per item, so
                // it includes a gap after the last item too.
                _height += role.height + RoleGap;
                roleList.Add(role);
            }
            else if (data.items[i].isRoleInfo)
            {
                if (roleInfoQueue.Count > 0)
                {
                    roleInfo = roleInfoQueue.Dequeue();
                }
                else
                {
                    roleInfo = CreateRoleInfo();
                }
                roleInfo.SetData(data.items[i]);
                roleInfo.gameObject.SetActive(true);
                if (i > 0)
                {
                    roleInfo.transform.localPosition = new Vector3(0, offset - RoleGap - lastHeight, 0);
                }
                else
                {
                    roleInfo.transform.localPosition = Vector3.zero;
                }

                offset = roleInfo.transform.localPosition.y;
                lastHeight = roleInfo.height;
                _height += roleInfo.height + RoleGap;
                roleInfoList.Add(roleInfo);
            }
        }
    }

    private void ResetData()
    {
        _height = 36;
        // This label is hidden on every reset, and SetData does not show it again.
        myJoinRoleNameTxt.gameObject.SetActive(false);
        // The loop iterates backwards because entries are removed while they are returned to the
        // pools.
        for (int i = roleList.Count - 1; i >= 0; i--)
        {
            NoteRole role = roleList[i];
            role.gameObject.SetActive(false);
            roleList.Remove(role);
            roleQueue.Enqueue(role);
        }
        for (int i = roleInfoList.Count - 1; i >= 0; i--)
        {
            NoteRoleInfo roleInfo = roleInfoList[i];
            roleInfo.gameObject.SetActive(false);
            roleInfoList.Remove(roleInfo);
            roleInfoQueue.Enqueue(roleInfo);
        }
    }

    private NoteRole CreateRole()
    {
        NoteRole role = Instantiate(myRolePre).GetComponent<NoteRole>();
        // Assigning parent keeps the world transform, so local position and scale are reset
        // afterward to put the entry at the list origin at unit scale.
        role.transform.parent = myRoleListTrans;
        role.transform.localPosition = Vector3.zero;
        role.transform.localScale = Vector3.one;
        role.gameObject.SetActive(false);
        return role;
    }

    private NoteRoleInfo CreateRoleInfo()
    {
        NoteRoleInfo roleInfo = Instantiate(myRoleInfoPre).GetComponent<NoteRoleInfo>();
        roleInfo.transform.parent = myRoleListTrans;
        roleInfo.transform.localPosition = Vector3.zero;
        roleInfo.transform.localScale = Vector3.one;
        roleInfo.gameObject.SetActive(false);
        return roleInfo;
    }
}
