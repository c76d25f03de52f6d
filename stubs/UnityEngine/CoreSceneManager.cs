// Stand-in for the Unity engine: SceneManager.LoadScene, which runs the scene builder the host registered.
using System;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Unity loads the new scene after the current frame; outside a frame it loads at once.
		public static void LoadScene(int sceneBuildIndex)
		{
			if (Engine.inFrame)
				Engine.pendingScene = sceneBuildIndex;
			else
				Engine.LoadScene(sceneBuildIndex);
		}

		public static void LoadScene(string sceneName)
		{
			int index;
			if (int.TryParse(sceneName, out index))
				LoadScene(index);
			else
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: scenes are registered by index.");
		}
	}
}
