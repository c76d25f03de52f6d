/*
 * A main-menu sub view whose Start and Update are both empty.
 */
using UnityEngine;

public class DeveloperPageSubView : MainMenuSubView
{
    void Start()
    {
    }

    void Update()
    {
    }
}
