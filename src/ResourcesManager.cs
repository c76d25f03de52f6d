using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loads prefabs, widgets, effects, desks and sounds from Resources. Loaded assets are kept by path
/// until ClearCacheWithPath; the GameObject loaders hand out new instances named after the prefab.
/// </summary>
public static class ResourcesManager
{
    const string widgetPath = "Prefab/UI/Widget/";
    const string effectPath = "Prefab/Effect/";
    const string deskPath = "Prefab/Scene/SO_";

    static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

    /// <summary>
    /// The asset at path, loaded once and then taken from the cache; null when there is none.
    /// </summary>
    public static T LoadCache<T>(string path) where T : Object
    {
        Object asset;
        if (cache.TryGetValue(path, out asset) && asset != null && asset is T)
        {
            return (T)asset;
        }
        T loaded = Resources.Load<T>(path);
        if (loaded != null)
        {
            cache[path] = loaded;
        }
        return loaded;
    }

    /// <summary>
    /// Forgets the cached asset at path, or with startsWith every cached path that begins with it.
    /// </summary>
    public static void ClearCacheWithPath(string path, bool startsWith)
    {
        foreach (var key in cache.Keys.ToList())
        {
            if (startsWith ? key.StartsWith(path) : key == path)
            {
                cache.Remove(key);
            }
        }
    }

    /// <summary>
    /// A new instance of the prefab at path, at the scene root; null when there is no prefab.
    /// </summary>
    public static GameObject LoadGameObject(string path)
    {
        GameObject prefab = LoadCache<GameObject>(path);
        if (prefab == null)
        {
            return null;
        }
        GameObject obj = Object.Instantiate(prefab);
        obj.name = path.Substring(path.LastIndexOf('/') + 1);
        return obj;
    }

    /// <summary>
    /// A new widget from Prefab/UI/Widget/&lt;T&gt;, put under parent at its origin with scale 1.
    /// </summary>
    public static T LoadGameWidget<T>(Transform parent) where T : Component
    {
        GameObject obj = LoadGameObject(widgetPath + typeof(T).Name);
        if (obj == null)
        {
            return null;
        }
        PutUnder(obj, parent);
        return obj.GetComponent<T>();
    }

    /// <summary>
    /// A new effect from Prefab/Effect/&lt;name&gt;, put under parent at its origin with scale 1.
    /// </summary>
    public static EffectsController LoadGameEffect(Transform parent, string name)
    {
        GameObject obj = LoadGameObject(effectPath + name);
        if (obj == null)
        {
            return null;
        }
        PutUnder(obj, parent);
        return obj.GetComponent<EffectsController>();
    }

    /// <summary>
    /// A new desk from Prefab/Scene/SO_&lt;deskId&gt;, under the scene's desk parent.
    /// </summary>
    public static GameObject LoadDesk(int deskId)
    {
        GameObject obj = LoadGameObject(deskPath + deskId);
        if (obj != null && CollisionModeManager.instance != null)
        {
            obj.transform.parent = CollisionModeManager.instance.SceneDeskParent;
        }
        return obj;
    }

    public static AudioClip LoadAudioClip(string path)
    {
        return LoadCache<AudioClip>(path);
    }

    /// <summary>
    /// Loads the clip into the cache ahead of its first play.
    /// </summary>
    public static void PreloadAudioClip(string path)
    {
        LoadCache<AudioClip>(path);
    }

    static void PutUnder(GameObject obj, Transform parent)
    {
        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
    }
}
