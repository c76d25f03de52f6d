// Stand-in for the Unity engine: PlayerPrefs (the strings the game keeps), in one key/value file (JSON) that the host names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;
		static bool dirty;

		static PlayerPrefs()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Flush();
		}

		// Reads the file (if there is one) and keeps every later change in it.
		internal static void SetFile(string path)
		{
			Flush();
			file = path;
			values.Clear();
			dirty = false;
			if (path == null || !File.Exists(path))
				return;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonProperty p in doc.RootElement.GetProperty("string").EnumerateObject())
					values[p.Name] = p.Value.GetString();
			}
		}

		internal static void Flush()
		{
			if (!dirty || file == null)
				return;
			dirty = false;
			string dir = Path.GetDirectoryName(Path.GetFullPath(file));
			Directory.CreateDirectory(dir);
			string temp = file + ".tmp";
			using (FileStream stream = File.Create(temp))
			using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
			{
				w.WriteStartObject();
				w.WriteStartObject("string");
				foreach (KeyValuePair<string, string> pair in values)
					w.WriteString(pair.Key, pair.Value);
				w.WriteEndObject();
				w.WriteEndObject();
			}
			File.Move(temp, file, true);
		}

		static void Set(string key, string value)
		{
			values[key] = value;
			dirty = true;
			// Outside a frame each change is written to the file at once; Unity keeps changes in
			// memory and writes them only on PlayerPrefs.Save or when the application quits.
			if (!Engine.inFrame)
				Flush();
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out string v) ? v : defaultValue; }

		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static void DeleteKey(string key)
		{
			if (values.Remove(key))
			{
				dirty = true;
				if (!Engine.inFrame)
					Flush();
			}
		}
	}
}
