/*
 * Unity component exposing one Transform, assignable in the Inspector.
 */
using UnityEngine;

public class ChatController : MonoBehaviour
{
    public Transform chatPos;

    public void Init() {
    }
}
