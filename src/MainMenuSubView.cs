using UnityEngine;

/// <summary>
/// Main menu sub view.
/// 這個class是用來管理旗下UI物件的class
/// </summary>
public class MainMenuSubView : MonoBehaviour
{
    public UIWidget UIW_container;

    public virtual void Init()
    {
        // Subclasses that override Init without calling base keep their current alpha.
        UIW_container.alpha = 0;
    }
}
