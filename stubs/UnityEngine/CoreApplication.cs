// Stand-in for the Unity engine: Application, Screen and QualitySettings.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer here, whatever machine runs it; Unity reports the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static bool isPlaying { get { return true; } }

		// From LANG (zh_CN -> ChineseSimplified, zh_TW/zh_HK -> ChineseTraditional); English when unset.
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG");
				if (string.IsNullOrEmpty(lang) || lang == "C" || lang == "POSIX" || lang.StartsWith("C."))
					return SystemLanguage.English;
				lang = lang.Split('.', '@')[0].Replace('-', '_').ToLowerInvariant();
				if (lang.StartsWith("en"))
					return SystemLanguage.English;
				if (lang == "zh_tw" || lang == "zh_hk" || lang == "zh_mo" || lang.StartsWith("zh_hant"))
					return SystemLanguage.ChineseTraditional;
				if (lang.StartsWith("zh_"))
					return SystemLanguage.ChineseSimplified;
				if (lang == "zh")
					return SystemLanguage.Chinese;
				return SystemLanguage.Unknown;
			}
		}

		// No network here unless GAME_NET_HOST points the requests at a server on this machine.
		public static NetworkReachability internetReachability
		{
			get
			{
				return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_NET_HOST"))
					? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				// A folder under the system temp path here; Unity gives a per-application data
				// folder.
				string dir = Path.Combine(Path.GetTempPath(), "game-persistent");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080 here; Unity reports the real screen size.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public static class QualitySettings
	{
		static int level = 2;

		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}
}
