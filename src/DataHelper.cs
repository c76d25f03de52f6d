using System.Text.Json;

public static class DataHelper
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    /// <summary>
    /// Reads a server's JSON answer into T by its public fields, nested classes included whether or
    /// not they are marked [Serializable] (the time service's GiftTime is not).
    /// </summary>
    public static T DeserializeJSON<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json, options);
    }
}
