using UnityEngine;

/// <summary>
/// Base of the widgets that show one character; cha is null for an empty slot.
/// </summary>
public class BaseChaWidget : MonoBehaviour
{
    [HideInInspector]
    public Character cha;

    public virtual void SetData(Character cha)
    {
        this.cha = cha;
    }

    public virtual void Init()
    {
    }

    public virtual void Refresh()
    {
    }
}
