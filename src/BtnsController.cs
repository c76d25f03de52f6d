/*
 * Keeps the map's MapBtn children indexed by ID and sets which of them are visible. Init rebuilds
 * MapBtnDic from every child, inactive ones included. Refresh calls Init, then shows only the
 * ruins the user has woken and redraws each road through the MapView's road controller. When
 * GameManager.PerID is 0, Refresh also puts the select point back at its start. FristComeinMap
 * instead shows only the IDs listed in FristList.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class BtnsController : MonoBehaviour {

    public int PerID = 0;
    public GameObject SelectPoint;
    public Dictionary<int, MapBtn> MapBtnDic = new Dictionary<int, MapBtn>();
    public List<int> FristList = new List<int>();
    public List<MapBtn> temp = new List<MapBtn>();

    public void Init()
    {
        MapBtnDic.Clear();
        PerID = GameManager.instance.PerID;
        temp = transform.GetComponentsInChildren<MapBtn>(true).ToList();
        if (temp.Count > 0)
        {
            foreach (MapBtn mb in temp)
            {
                // Dictionary.Add throws if two child buttons share an ID. The Clear at the top of
                // Init stops a repeated Init from colliding with entries it added before.
                MapBtnDic.Add(mb.ID, mb);
                mb.RefresLange();
            }
        }
    }


    //开始时先调用
    public void FristComeinMap()
    {
        //循环Dic,找到的则SetActive(true),否则SetActive(false)
        foreach (int i in MapBtnDic.Keys)
        {
            if (FristList.Contains(i))
            {
                MapBtnDic[i].gameObject.SetActive(true);
            }
            else
            {
                MapBtnDic[i].gameObject.SetActive(false);
            }
        }
    }

    public void ShowBtn(int id)
    {
        if (MapBtnDic.Keys.Contains(id))
        {
            MapBtnDic[id].gameObject.SetActive(true);
        }
    }

    public void Refresh()
    {
        Init();
        foreach (MapBtn mb in MapBtnDic.Values)
        {
            // Buttons with ID 0 are skipped, so they keep whatever active state they already had.
            if(mb.ID == 0)
            {
                continue;
            }
            bool isActive = GameManager.instance.user.isAwakeRuins(mb.ID);
            mb.gameObject.SetActive(isActive);
            PerID = GameManager.instance.PerID;
            if (PerID == 0)
            {
                SelectPoint.transform.localPosition = new Vector3(312, -228, 0);
                SelectPoint.GetComponent<SelectPoint>().ResetToStart();
                UIController.instance.GetUI<MapView>().chooseId = 0;
                UIController.instance.GetUI<MapView>().SetBtnGrey();
            }
            // The button that matches a nonzero PerID always gets its road drawn. Any other button
            // gets its road only when it is awake and its ID is in gitRuinesRoadList.
            if (mb.ID == PerID && PerID != 0)
            {
                UIController.instance.GetUI<MapView>().roadController.Refrsh(mb.ID, true);

            }
            else
            {
                UIController.instance.GetUI<MapView>().roadController.Refrsh(mb.ID, isActive && GameManager.instance.user.gitRuinesRoadList.Contains(mb.ID));

            }
            UIController.instance.GetUI<MapView>().roadController.isShowing = false;
        }
    }
}
