/*
 * Shows scene children named after collectible item ids: Refresh walks the inventory's collect
 * items and activates the child whose name is the id, and Clear deactivates every active
 * descendant. Refresh never hides anything, so Clear is what removes items no longer held.
 */
using UnityEngine;
/// <summary>
/// 遍历隐藏显示的可收集道具
/// </summary>
public class CollectItemManager : MonoBehaviour {

    public static CollectItemManager instance;
    public CollectItemManager() { }

    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public void Refresh()
    {
        foreach (Item item in GameManager.instance.inventory.GetItems<Item>(Filter))
        {
            Show(item.id);
        }
    }

    /// <summary>
    /// 获取收集道具
    /// </summary>
    /// <param name="itm"></param>
    /// <returns></returns>
    private bool Filter(Item itm)
    {
        return itm.isCollectItem;
    }

    /// <summary>
    /// 显示对应道具
    /// </summary>
    /// <param name="id"></param>
    public void Show(int id)
    {
        // Transform.Find matches a direct child by name; an id with no such child is ignored.
        Transform trans = transform.Find(id.ToString());
        if (trans != null && trans.gameObject.activeInHierarchy == false)
        {
            trans.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 清空所有道具
    /// </summary>
	public void Clear(){
        foreach (Transform child in transform.GetComponentsInChildren<Transform>())
        {
            if (child == transform)
                continue;
            child.gameObject.SetActive(false);
        }
    }
}
