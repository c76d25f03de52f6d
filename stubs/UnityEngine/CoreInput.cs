// Stand-in for the Unity engine: Input. There is no device: keys and touches are what the host delivers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32
	}

	/// <summary>
	/// Only touches and three key queries are kept here; the mouse, axes, acceleration and the
	/// other device state found on Unity's Input do not exist in this stub.
	/// </summary>
	public static class Input
	{
		// This frame's state, set by the host before the scripts run.
		internal static Touch[] touchList = new Touch[0];
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		internal static void Clear()
		{
			touchList = new Touch[0];
			keysDown.Clear();
			keysHeld.Clear();
			keysUp.Clear();
		}

		public static int touchCount { get { return touchList.Length; } }

		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touchList.Length)
				throw new ArgumentException("Index out of bounds.");
			return touchList[index];
		}

		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
	}
}
