/// <summary>
/// A config record that holds one event id, read in its constructor after the base setup.
/// </summary>
public class ExploreAlmsEventConfig : GameBaseData
{
    public int eventId;
    public ExploreAlmsEventConfig(string paras) : base(paras)
    {
        eventId = i;
    }
}
