/*
 * Component exposing only one public UILabel field.
 */
using UnityEngine;

public class DeskTrashWidget : MonoBehaviour {

    public UILabel label;
}
