/// <summary>
/// A record type that adds no fields of its own; all its data comes from the base constructor.
/// </summary>
public class FairyNameData : GameBaseData
{
    public FairyNameData(string parameter) : base(parameter)
    {
    }
}
