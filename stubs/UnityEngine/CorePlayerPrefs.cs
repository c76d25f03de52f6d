// Stand-in for the Unity engine: PlayerPrefs, kept in one key/value file (JSON) that the host names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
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
				foreach (JsonProperty kind in doc.RootElement.EnumerateObject())
					foreach (JsonProperty p in kind.Value.EnumerateObject())
					{
						if (kind.Name == "int")
							values[p.Name] = p.Value.GetInt32();
						else if (kind.Name == "float")
							values[p.Name] = p.Value.GetSingle();
						else
							values[p.Name] = p.Value.GetString();
					}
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
				foreach (string kind in new[] { "int", "float", "string" })
				{
					w.WriteStartObject(kind);
					foreach (KeyValuePair<string, object> pair in values)
					{
						if (kind == "int" && pair.Value is int i)
							w.WriteNumber(pair.Key, i);
						else if (kind == "float" && pair.Value is float f)
							w.WriteNumber(pair.Key, f);
						else if (kind == "string" && pair.Value is string s)
							w.WriteString(pair.Key, s);
					}
					w.WriteEndObject();
				}
				w.WriteEndObject();
			}
			File.Move(temp, file, true);
		}

		static void Set(string key, object value)
		{
			values[key] = value;
			dirty = true;
			if (!Engine.inFrame)
				Flush();
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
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

		public static void DeleteAll()
		{
			values.Clear();
			dirty = true;
			if (!Engine.inFrame)
				Flush();
		}

		public static void Save()
		{
			Flush();
		}
	}
}
