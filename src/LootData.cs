/// <summary>
/// Holds one loot entry (item id, ratio, count), with a copy constructor and JSON save and load
/// through LootData_s.
/// </summary>
public class LootData : ISerializeData
{
    public int itemId;

    public int ratio;

    public int itemCount;

    public LootData(int id, int ratio, int count)
    {
        itemId = id;
        this.ratio = ratio;
        itemCount = count;
    }

    public LootData(LootData data)
    {
        itemId = data.itemId;
        ratio = data.ratio;
        itemCount = data.itemCount;
    }

    public LootData()
    {
    }

    /// <summary>
    /// Returns a separate instance, so changing the copy's count leaves this entry untouched.
    /// </summary>
    public LootData GetCopy()
    {
        return new LootData(this);
    }

    public string SerializValue()
    {
        return UnityEngine.JsonUtility.ToJson(new LootData_s(this));
    }

    /// <summary>
    /// Overwrites all three fields from the JSON.
    /// </summary>
    public void DeSerializValue(string value)
    {
        var lootData_s = UnityEngine.JsonUtility.FromJson<LootData_s>(value);
        itemId = lootData_s.itemId;
        ratio = lootData_s.ratio;
        itemCount = lootData_s.itemCount;
    }
}
