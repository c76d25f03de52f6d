/*
 * A placement slot on the map that holds at most one desk. Its id is parsed from the object name.
 * It decides whether the chosen character may use it and whether it shows for a given desk id.
 * Choosing an event aimed at this object toggles its enabled flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapPoint : MonoBehaviour, IEventHandler
{
    public bool isRoom = false;

    //是否已启用
    public bool isEnable = false;

    //站点ID
    [HideInInspector]
    public int mapPointId;

    public SpriteRenderer render;

    //当前站点停留的建筑
    public Desk desk;

    /// <summary>
    /// 这个地点，无法摆放的建筑ID
    /// </summary>
    public List<int> refuseDeskId = new List<int>();
    /// <summary>
    /// Ids of desks that are mirrored on X when placed here.
    /// </summary>
    public List<int> mustRotateDeskID = new List<int>();

    void Start()
    {
        // For example, the name MP_Point_12 gives id 12, and a name in any other form makes
        // int.Parse throw. The point stays hidden until the map refreshes it.
        mapPointId = int.Parse(gameObject.name.Replace("MP_Point_", string.Empty));
        gameObject.SetActive(false);
    }

    public void SetDesk(Desk desk)
    {
        this.desk = desk;
    }

    public bool isIdlePoint
    {
        get
        {
            return desk == null;
        }
    }

    /// <summary>
    /// A point is usable when it is empty, or when its desk is still being created and is held by
    /// this same character, so a character can move its own desk.
    /// </summary>
    public bool CanUse(Character cha)
    {
        if (desk == null)
        {
            return true;
        }
        if (desk.isCreateState && desk.currentCha == cha)
        {
            return true;
        }
        return false;
    }

    public void RefreshDesk(int deskId)
    {
        this.gameObject.SetActive(!refuseDeskId.Contains(deskId) && CanUse(GameManager.instance.chooseCha));
    }

    public bool isRight(int deskId)
    {
        return !refuseDeskId.Contains(deskId) && CanUse(GameManager.instance.chooseCha);
    }

    public void RefreshRender()
    {
    }

    public void AddEvent()
    {
        EventManager.instance.AddEventListener(EventEnum.ChooseMapPoint, this);
    }

    public void OnEvent(EventEnum e, Character character = null, object obj = null)
    {
        // Reacts only to ChooseMapPoint events whose payload is this point's own object.
        if (e == EventEnum.ChooseMapPoint && obj is GameObject && (GameObject)obj == this.gameObject)
        {
            isEnable = !isEnable;
            RefreshRender();
        }
    }

    [ContextMenu("PrintPosition")]
    public void PrintPosition()
    {
        Debug.Log(gameObject.transform.position);
    }
}
