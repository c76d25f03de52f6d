/*
 * Keeps at most one WarehouseItemWidget enlarged: registering another one shrinks the previous one
 * back. RegisterChoose ignores calls while locked or while the skip counter is positive, and
 * disabling the component shrinks the current selection.
 */
using UnityEngine;

public class ChooseHandller : MonoBehaviour
{
	/// <summary>
	/// 当前控制器是否被锁死
	/// </summary>
	public bool isLock = false;

	/// <summary>
	/// 当前选中的挂件
	/// </summary>
	[HideInInspector]
	public WarehouseItemWidget selectItem = null;

	/// <summary>
	/// 当前不可注册次数
	/// </summary>
	[HideInInspector]
	public int cantRegisterTime = 0;

	/// <summary>
	/// 注册一个挂件来改变大小
	/// </summary>
	public void RegisterChoose(WarehouseItemWidget item)
	{
		if(isLock)
			return;
		// Each ignored call uses up one count, so a value of 2 skips the next two registrations.
		if(cantRegisterTime > 0)
		{
			cantRegisterTime--;
			return;
		}
		if(selectItem != null && selectItem != item)
		{
			selectItem.ResetSize();
		}
		selectItem = item;
		if(item != null)
			item.ChangeSize();
	}

	/// <summary>
	/// Only drops the reference, so the widget keeps its enlarged size.
	/// </summary>
	public void CancelSelectWidget()
	{
		selectItem = null;
	}

	void OnDisable()
	{
		if(selectItem != null)
		{
			selectItem.ResetSize();
		}
	}
}
