// Stand-in for NGUI: UI2DSprite.
/// <summary>
/// A sprite widget drawn from a Unity sprite; only its widget state is used.
/// </summary>
public class UI2DSprite : UIBasicSprite
{
}
