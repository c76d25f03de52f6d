// Stand-in for NGUI: UISlider.
/// <summary>
/// A progress bar the player drags: the value follows the finger along the bar.
/// </summary>
public class UISlider : UIProgressBar
{
    /// <summary>
    /// What a finger dragging along the bar to the point of v (0 at its start, 1 at its end) does,
    /// called by the host while the finger moves: NGUI sets the value from where the finger is.
    /// </summary>
    public void HostSlideTo(float v)
    {
        value = v;
    }
}
