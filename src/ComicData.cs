/*
 * One comic frame: its image, the next frame's id, caption text, timing, shake, two timed sound
 * effects and background music. SetPrivateForSnow and SetPrivateForEnd each replace the caption
 * with a localized value. The key is built from the id with a snow or an end-game prefix.
 */
using System;


public class ComicData : GameBaseData
{
    public string imageId = string.Empty;
    public int nextImageId;
    public string chatMessage = string.Empty;
    public int duration = 3;
    public int shake;
    public string sfx1 = string.Empty;
    public float delay1;
    public float duration1;
    public string sfx2 = string.Empty;
    public float delay2;
    public float duration2;
    /// <summary>
    /// BGM
    /// </summary>
    public string audioName = string.Empty;
    public ComicData(string parameter) : base(parameter)
    {
        this.imageId = s;
        this.nextImageId = i;
        this.chatMessage = s;
        this.duration = i;
        this.shake = i;
        this.sfx1 = s;
        this.delay1 = f;
        this.duration1 = f;
        this.sfx2 = s;
        this.delay2 = f;
        this.duration2 = f;
        this.audioName = s;
        // Removes any \r left in audioName, the last field read, so the name can be used as it is.
        this.audioName = this.audioName.Replace("\r", string.Empty);
    }

    public void SetPrivateForSnow()
    {
        this.SetPrivateLanguageValue("SnowGameComicData_" + id + "_Value", ref this.chatMessage);
    }

    public void SetPrivateForEnd()
    {
        this.SetPrivateLanguageValue("EndGameComicData_" + id + "_Value", ref this.chatMessage);
    }
}
