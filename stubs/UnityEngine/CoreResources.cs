// Stand-in for the Unity engine: Resources (text tables from the data folder; blank placeholders for missing art) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset() : this(new byte[0]) { }

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get
			{
				// Read as UTF-8 without the byte order mark, as the engine does.
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}

		public byte[] bytes { get { return data; } }

		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] TextExtensions = { ".txt", ".json", ".bytes" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void SetRoot(string path)
		{
			root = path;
			cache.Clear();
		}

		// A prefab the host made, in place of the missing asset at path.
		internal static void Register(string path, GameObject prefab)
		{
			cache[path + "|" + typeof(Object).FullName] = prefab;
			cache[path + "|" + typeof(GameObject).FullName] = prefab;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// <root>/<path>.txt|.json|.bytes is a TextAsset; a missing Data/ table is null; any other missing
		// asset is a blank of the asked type (by the path's folder when no type is asked), never null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = path + "|" + type.FullName;
			Object cached;
			if (cache.TryGetValue(key, out cached) && cached)
				return cached;

			Object asset = null;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string ext in TextExtensions)
				{
					string file = Path.Combine(root, path + ext);
					if (File.Exists(file))
					{
						asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
						break;
					}
				}
			}
			if (asset == null)
			{
				if (path.StartsWith("Data/", StringComparison.Ordinal))
					return null;
				asset = Blank(path, type);
			}
			if (asset != null)
				cache[key] = asset;
			return asset;
		}

		static Object Blank(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(Object))
				type = GuessType(path);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = new GameObject(name, true);
				prefab.isPlaceholder = true;
				if (type == typeof(GameObject))
					return prefab;
				if (type == typeof(Transform))
					return prefab.transform;
				return prefab.GetComponent(type);
			}
			if (type == typeof(TextAsset))
				return new TextAsset() { name = name };
			return Placeholders.BlankAsset(type, name);
		}

		// An untyped load of missing art: a texture, sound or material by its folder, else a prefab.
		static Type GuessType(string path)
		{
			string p = path.ToLowerInvariant();
			string guess = p.Contains("texture") ? "UnityEngine.Texture"
				: p.Contains("audio") || p.Contains("sound") || p.Contains("music") ? "UnityEngine.AudioClip"
				: p.Contains("material") ? "UnityEngine.Material"
				: null;
			Type t = guess == null ? null : typeof(Object).Assembly.GetType(guess);
			return t ?? typeof(GameObject);
		}
	}
}
