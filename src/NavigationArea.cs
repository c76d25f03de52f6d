/*
 * Hides its GameObject the first time Unity calls Start on it.
 */
using UnityEngine;

public class NavigationArea : MonoBehaviour {
    public bool isRoom;

    private void Start() {
        // Deactivating stops Update calls on every component of this object.
        gameObject.SetActive(false);
    }
}
