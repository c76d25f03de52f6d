/*
 * Starts the looping grass animation each time the object is enabled.
 */
using UnityEngine;

public class GrassActionController : BaseActionController
{
	private void OnEnable()
	{
		StartAction (ActionType.grass,true);
	}
}
