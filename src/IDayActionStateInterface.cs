/// <summary>
/// A view that UIController tells when the hour's action starts and ends.
/// </summary>
public interface IDayActionStateInterface
{
    void OnStartDayAction();

    void OnEndDayAction();
}
