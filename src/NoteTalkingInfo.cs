/*
 * Shows one info line and reports a fixed height of 28, which NoteRole uses when stacking.
 */
using UnityEngine;

public class NoteTalkingInfo : MonoBehaviour
{
    [SerializeField] private UILabel myText;

    private float _height;
    public float height { get { return _height; } }
    public void SetData(NoteTalkingData data)
    {
        myText.text = data.text;
        _height = 28;
    }
}
