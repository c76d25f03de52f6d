/*
 * Shows one role text line and reports a fixed height of 42.
 */
using UnityEngine;

public class NoteRoleInfo : MonoBehaviour
{
    [SerializeField] private UILabel myText;

    private float _height;
    public float height { get { return _height; } }
    public void SetData(NoteRoleData data)
    {
        myText.text = data.text;
        _height = 42;
    }
}
