/*
 * Collects the child Road components into a dictionary keyed by their id, which HideRoad uses to
 * reset a road to zero fill. Each Road sets isShowing while it animates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//Road脚本挂接的物体名称没有规则
//统一保存在RoadDic集合中，即可
public class RoadController : MonoBehaviour
{
    public bool isShowing = false;

    /// <summary>
    /// key是路线主键
    /// value是查找到的road对象
    /// </summary>
    public Dictionary<int, Road> RoadDic = new Dictionary<int, Road>();

    public List<Road> temp = new List<Road>();

    public void Init()
    {
        // Dictionary.Add throws on a duplicate key, so road ids must be unique and Init must run
        // only once.
        temp = this.transform.GetComponentsInChildren<Road>().ToList();
        if (temp.Count > 0)
        {
            foreach (Road item in temp)
            {
                RoadDic.Add(item.id, item);
            }
        }
    }

    public void ShowRoad(int id)
    {
    }

    public void HideRoad(int id)
    {
        // Unknown ids are ignored.
        if (RoadDic.Keys.Contains(id))
        {
            RoadDic[id].ResetToZero();
        }
    }

    public bool ShowDoneRoad(int id)
    {
        return false;
    }

    public void FristComeinMap()
    {
    }

    public void Refrsh(int id, bool isShow = false)
    {
    }
}
