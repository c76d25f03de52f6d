using UnityEngine;
/// <summary>
/// 处理主界面相机操作
/// </summary>
public class MoveCamera : MonoBehaviour {

    /// <summary>
    /// An empty component that does nothing.
    /// </summary>
    public MoveCamera() { }



	// Update is called once per frame
	void Update () {
    }
}
