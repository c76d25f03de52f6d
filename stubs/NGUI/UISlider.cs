// Stand-in for NGUI: UISlider.
/// <summary>
/// A progress bar the player drags; it behaves as its base here.
/// </summary>
public class UISlider : UIProgressBar
{
}
