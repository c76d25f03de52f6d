// Stand-in for NGUI: UISprite.
/// <summary>
/// A sprite from an atlas, known here only by its name.
/// </summary>
public class UISprite : UIBasicSprite
{
    public string spriteName;
}
