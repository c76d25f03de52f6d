using UnityEngine;

public static class DataHelper
{
    /// <summary>
    /// Reads a server's JSON answer into T through JsonUtility (public and [SerializeField] fields).
    /// </summary>
    public static T DeserializeJSON<T>(string json)
    {
        return JsonUtility.FromJson<T>(json);
    }
}
