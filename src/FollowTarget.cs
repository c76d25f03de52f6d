using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform target;
    public Vector3 offset = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Runs in LateUpdate so the target's movement for the frame is already applied. The target
    /// must be assigned.
    /// </summary>
    void LateUpdate()
    {
        // Follow entity by mirroring targets movements
        transform.position = target.position + offset;
    }
}
