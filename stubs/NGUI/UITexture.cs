// Stand-in for NGUI: UITexture.
using UnityEngine;

/// <summary>
/// A widget that shows a whole texture.
/// </summary>
public class UITexture : UIBasicSprite
{
    Texture texture;

    public Texture mainTexture
    {
        get { return texture; }
        set { texture = value; }
    }
}
