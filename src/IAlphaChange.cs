/// <summary>
/// A widget registered with GameManager that fades with the scene.
/// </summary>
public interface IAlphaChange
{
    void ChangeAlpha(float alpha);
}
