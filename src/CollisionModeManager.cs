/*
 * Looks up, resets and removes furniture in deskList, which is the user's own list held by
 * GameManager, so every change here edits that data directly. It also toggles click colliders
 * under the desk parent and places a newly created desk for the chosen character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// 场景中所有家具提示，点击，移除，创建
/// </summary>
public class CollisionModeManager : MonoBehaviour
{
    public static CollisionModeManager instance;
    public GameObject eventPositionObj;
    public Transform SceneChaParent;
    public Transform SceneDeskParent;
    public MapManager mapManager;
    //场景中可点击家具
    private List<BoxCollider> sceneDeskBox;

    public CollisionModeManager()
    {
    }
    /// <summary>
    /// 创造的物品(场景中可以放置的所有家具列表)
    /// </summary>
    [HideInInspector]
    public List<Desk> deskList { get { return GameManager.instance.user.deskList; } }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 移除家具
    /// </summary>
    /// <param name="desk"></param>
    public void RemoveDesk(Desk desk)
    {
        if (deskList.Contains(desk))
        {
            deskList.Remove(desk);
        }
    }

    /// <summary>
    /// 通过唯一Id 获取家具
    /// </summary>
    /// <param name="globalId"></param>
    /// <returns></returns>
    public Desk GetDeskByGlobalId(int globalId){
        foreach (Desk desk in deskList)
        {
            // Linear scan; null when no desk has that global id.
            if (desk.globalId == globalId)
            {
                return desk;
            }
        }
        return null;
    }

    /// <summary>
    /// 通过id 获取家具数量
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetDeskCountById(int id)
    {
        // Counts every desk with that type id, unlike GetDeskById which returns the first.
        return deskList.Where(dsk => dsk.deskId == id).Count();
    }

    /// <summary>
    /// 通过id 获取家具
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Desk GetDeskById(int id)
    {
        foreach (Desk desk in deskList)
        {
            if (desk.deskId == id)
            {
                return desk;
            }
        }
        return null;
    }
    
    /// <summary>
    /// 禁用场景家具点击
    /// </summary>
    /// <param name="b"></param>
    public void ChangeSceneDeskActiveState(bool b)
    {
        // Rebuilds the collider list on each call from the active children, so desks added since
        // are included; SO_501 keeps its state.
        sceneDeskBox = new List<BoxCollider>();
        sceneDeskBox.AddRange(SceneDeskParent.GetComponentsInChildren<BoxCollider>());
        foreach (BoxCollider box in sceneDeskBox)
        {
            if (box.gameObject.name == "SO_501")
            {
                continue;
            }
            box.enabled = b;
        }
    }

    /// <summary>
    /// 使特定的家具Wreck
    /// </summary>
    public void ShabbyDeskById(int id)
    {
        // Wrecks every desk of that type id, not just the first.
        foreach (Desk desk in deskList)
        {
            if (desk.deskId == id)
            {
                desk.OnWreck();
            }
        }
    }

    /// <summary>
    /// 开始新游戏
    /// </summary>
    public void StartNewGame()
    {
        foreach (Desk desk in deskList)
        {
            Debug.Log(desk.name+"\t" +desk.deskId+"\t"+desk.state);
            desk.ResetBaseDesk();
        }
    }

    /// <summary>
    /// 刷新缓存中家具Box
    /// </summary>
    public void RefreshBoxCollider()
    {
        // Drops the cached list; ChangeSceneDeskActiveState rebuilds it on its next call.
        sceneDeskBox = null;
    }

    /// <summary>
    /// 游戏结束时清除所有家具
    /// </summary>
    public void GameOverClearDesk()
    {
        for (int i = 0; i < deskList.Count;i++ )
        {
            Desk desk = deskList[i];
            // Names containing Clone mark instantiated desks: they are cleared and removed, and
            // i-- keeps the loop from skipping the desk that shifts into this index; all others
            // are reset in place.
            if (desk.gameObject.name.Contains("Clone"))
            {
                desk.Clear();
                deskList.Remove(desk);
                i--;
            }
            else
            {
                desk.ResetDesk();
            }
        }
    }

    public void CreateSceneDesk(Desk desk)
    {

		// Needs GameManager.instance.chooseCha set: the character picks the desk before the desk
		// starts building, and it is cleared last, after the desk joins deskList.
		desk.isPending = true;
        instance.mapManager.HideMap();
        GameManager.instance.chooseCha.ChangeHeadState(true);
        GameManager.instance.chooseCha.ChooseDesk(desk);
        desk.StartCreateDesk();
		GameManager.instance.CreateDeskItem (desk);
        instance.deskList.Add(desk);
        GameManager.instance.chooseCha = null;
    }

}
