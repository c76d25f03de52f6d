/// <summary>
/// A listener registered with EventManager for one or more EventEnum values.
/// </summary>
public interface IEventHandler
{
    void OnEvent(EventEnum e, Character character = null, object obj = null);
}
