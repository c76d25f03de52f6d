/*
 * An effect that, before playing, replaces its main particle texture with one named after the
 * current day, then plays as usual.
 */
using UnityEngine;
public class TextureEffectController : EffectsController
{
    public ParticleSystem mainPar;

    public override void Play()
    {
        Texture texture = Resources.Load<Texture>(this.texturePath());
        // sharedMaterial is changed, so every renderer using that material shows the new texture;
        // if nothing loads, the old texture stays.
        if (texture!=null)
        {
            mainPar.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", texture);
        }
        base.Play();
    }

    string texturePath()
    {
        string path = string.Empty;
        // If reading the current day throws, the empty path is returned.
        try
        {
            path = "Texture/days/" + "day" + GameManager.instance.currentDay;
        }
        catch
        {
            
        }
        return path;
    }
}
