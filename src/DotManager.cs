/*
 * Caches world positions of scene markers for other code, which reaches them through the static
 * Instance. Awake publishes the instance. Start then copies the positions of inspector-assigned
 * Transform lists, and of the children of fixed-name child objects, into Vector3 lists and
 * animalPosDic, so a reader that runs before this Start finds those lists empty. The positions are
 * copied once and do not follow later moves of the markers. In the editor, OnDrawGizmos draws the
 * guildPlay and guildAvp chains as yellow lines when isShowLine is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DotManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake; with several DotManager components, the one whose Awake runs last is held
    /// here.
    /// </summary>
    public static DotManager Instance;
    public bool isShowLine;

    public List<Transform> DCBothPosAList;
    public List<Transform> DCBothPosBList;
    public Transform DestinationPosA;
    public Transform DestinationPosB;

    public List<Transform> ThiefBothPosAList;
    public List<Transform> ThiefBothPosBList;

    public List<Transform> AAirBornPosList;
    public List<Transform> BAirBornPosList;

    /// <summary>
    /// Filled in Start from the position of the ExploreV3 child.
    /// </summary>
    [HideInInspector]
    public Vector3 exploreReadyVectory;


    [HideInInspector]
    public List<Vector3> DCBothPosA = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> DCBothPosB = new List<Vector3>();
    /// <summary>
    /// Although serialized, this is overwritten in Start with DestinationPosA's position, so a
    /// value typed in the inspector is replaced when play starts.
    /// </summary>
    public Vector3 DestinationA;
    public Vector3 DestinationB;

    [HideInInspector]
    public List<Vector3> ThiefBothPosA = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> ThiefBothPosB = new List<Vector3>();

    [HideInInspector]
    public List<Vector3> AAirBornPos = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> BAirbornPos = new List<Vector3>();

    [HideInInspector]
    public List<Vector3> AWildAnimalPos = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> AWildAnimalEscapePos = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> BWildAnimalPos = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> APY = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> BPY = new List<Vector3>();

    /// <summary>
    /// Ordered marker chains: Start copies them into guilePlayV3 and guileAvpV3 in the same order,
    /// and OnDrawGizmos joins consecutive entries.
    /// </summary>
    public List<Transform> guildPlay = new List<Transform>();
    public List<Transform> guildAvp = new List<Transform>();
    [HideInInspector]
    public List<Vector3> guilePlayV3 = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> guileAvpV3 = new List<Vector3>();

    //动物
    [HideInInspector]
    public Dictionary<string, List<Vector3>> animalPosDic = new Dictionary<string, List<Vector3>>();

    //会议
    [HideInInspector]
    public List<Vector3> meetingList = new List<Vector3>();

    //完成游戏
    [HideInInspector]
    public List<Vector3> gameCompleteList = new List<Vector3>();

	void Awake () {
        Instance = this;
	}

    void Start () {


        // Each inspector list is copied in its own order; an unassigned entry throws here and
        // stops the rest of Start.
        foreach (Transform tf in DCBothPosAList) {
            DCBothPosA.Add(tf.position);
        }
        foreach (Transform tf in DCBothPosBList) {
            DCBothPosB.Add(tf.position);
        }
        DestinationA = DestinationPosA.position;
        DestinationB = DestinationPosB.position;

        foreach (Transform tf in ThiefBothPosAList) {
            ThiefBothPosA.Add(tf.position);
        }
        foreach (Transform tf in ThiefBothPosBList) {
            ThiefBothPosB.Add(tf.position);
        }

        foreach (Transform tf in AAirBornPosList) {
            AAirBornPos.Add(tf.position);
        }
        foreach (Transform tf in BAirBornPosList) {
            BAirbornPos.Add(tf.position);
        }

        foreach (Transform tf in guildPlay) {
            guilePlayV3.Add(tf.position);
        }
        foreach (Transform tf in guildAvp) {
            guileAvpV3.Add(tf.position);
        }

        // GetComponentsInChildren<Transform>() returns the named object's own Transform first,
        // then its active descendants at any depth. The Where step drops every position exactly
        // equal to Vector3.zero, which removes the parent when it sits at the world origin, and
        // also any marker placed there. For example, children at (0,0,0) and (3,0,1) yield only
        // (3,0,1). A missing child name makes Find return null and throws.
        animalPosDic.Add("S",transform.Find("Animal").Find("S").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList());
        animalPosDic.Add("E", transform.Find("Animal").Find("E").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList());
        animalPosDic.Add("LA", transform.Find("Animal").Find("LineA").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList());
        animalPosDic.Add("LB", transform.Find("Animal").Find("LineB").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList());
        animalPosDic.Add("LC", transform.Find("Animal").Find("LineC").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList());
        animalPosDic.Add("LD", transform.Find("Animal").Find("LineD").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList());

        // Same rule as the animal groups: active markers under Meeting, with world-origin
        // positions dropped.
        meetingList = transform.Find("Meeting").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList();

        gameCompleteList = transform.Find("CompleteGame").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList();

        AWildAnimalEscapePos = transform.Find("AWildAnimalEscapePos").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList();
        APY = transform.Find("PYA").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList();
        BPY = transform.Find("PYB").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList();
        AWildAnimalPos = transform.Find("AWildAnimalPos").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList();
        BWildAnimalPos = transform.Find("BWildAnimalPos").GetComponentsInChildren<Transform>().Select(t => t.position).Where(v => v != Vector3.zero).ToList();

        // A single position rather than a list; a missing ExploreV3 child throws here, after every
        // list above is already filled.
        exploreReadyVectory = transform.Find("ExploreV3").transform.position;
	}
    void OnDrawGizmos() {
        if (isShowLine) {
            DrawLine(guildPlay, Color.yellow, true);
            DrawLine(guildAvp, Color.yellow, true);
        }
    }
    /// <summary>
    /// Joins each entry to the next, so n transforms give n-1 segments, and an empty or
    /// single-entry list draws nothing. The isGround branch adds a zero vector, so both branches
    /// draw the same segment.
    /// </summary>
    void DrawLine(List<Transform> list, Color col, bool isGround = false) {
        Gizmos.color = col;
        for (int i = 0; i < list.Count - 1; i++) {
            if (isGround) {
                Gizmos.DrawLine(list[i].position + new Vector3(0, 0, 0), list[i + 1].position + new Vector3(0, 0, 0));
            } else {
                Gizmos.DrawLine(list[i].position, list[i + 1].position);
            }
        }
    }
    /// <summary>
    /// Draws one line from every transform in list to dir, with both ends raised one unit on the y
    /// axis.
    /// </summary>
    void DarwDot(List<Transform> list, Transform dir, Color col) {
        Gizmos.color = col;
        foreach (Transform pos in list) {
            Gizmos.DrawLine(pos.position + new Vector3(0, 1, 0), dir.position + new Vector3(0, 1, 0));
        }
    }
    
}
