/// <summary>
/// Game state that is saved as a string and rebuilt from it.
/// </summary>
public interface ISerializeData
{
    string SerializValue();

    void DeSerializValue(string value);
}
