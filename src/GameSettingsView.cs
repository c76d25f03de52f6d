/*
 * Settings page of the main menu for language, temperature unit and sound volumes. The arrow
 * handlers step the language through TranslationManager and the temperature unit through a field
 * kept here, then refresh the matching label. Slider callbacks write the moved slider's value into
 * AudioManager channels, and the Set...SliderValue methods copy channel volumes back onto the
 * sliders.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSettingsView : MainMenuSubView
{
    public UILabel UIL_tempertureUnit;
    public UILabel UIL_Language;
    public UISlider UIS_soundEffectSlider;
    public UISlider UIS_musicEffectSlider;
    public TemperatureEnum currentTempertureEnum = TemperatureEnum.C;
    /// <summary>
    /// Display name for each language. Lookups use the indexer, so setting the label for a language
    /// type missing here throws KeyNotFoundException.
    /// </summary>
    public Dictionary<TranslationManager.LanguageType, string> languageLabel = new Dictionary<TranslationManager.LanguageType, string>()
    {
        { TranslationManager.LanguageType.NONE, "未選擇" },
        { TranslationManager.LanguageType.English, "English" },
        { TranslationManager.LanguageType.SimplifiedChinese, "简体中文" },
        { TranslationManager.LanguageType.TraditionalChinese, "繁體中文" },
    };

    public enum TemperatureEnum { C, F }

    private string GetTemperatureUnitName(TemperatureEnum targetTempEnum)
    {
        // Anything other than C is shown as Fahrenheit.
        return targetTempEnum == TemperatureEnum.C ? "°C" : "°F";
    }

    private string GetLanguageLabelName(TranslationManager.LanguageType targetLanguageType)
    {
        return languageLabel[targetLanguageType];
    }

    public void SetLanguageLabel(TranslationManager.LanguageType targetLanguageType)
    {
        UIL_Language.text = GetLanguageLabelName(targetLanguageType);
    }

    public void SetSoundVolumeSliderValue()
    {
        UIS_soundEffectSlider.value = AudioManager.instance.GetChannel(AudioManager.ChannelID.SFX).volume;
    }

    public void SetMusicVolumeSliderValue()
    {
        UIS_musicEffectSlider.value = AudioManager.instance.GetChannel(AudioManager.ChannelID.BGM).volume;
    }

    public void SetTemperatureUnitLabel(TemperatureEnum targetTempEnum)
    {
        UIL_tempertureUnit.text = GetTemperatureUnitName(targetTempEnum);
    }

    /// <summary>
    /// Reads the level from UIProgressBar.current, the slider now raising the event, and applies
    /// that one value to both the SFX and ENV channels; with no current slider nothing changes.
    /// </summary>
    public void OnUpdateSoundVolume(float volume)
    {
        if (UIProgressBar.current != null)
        {
            AudioManager.instance.SetChannelVolume(AudioManager.ChannelID.SFX, UIProgressBar.current.value);
            AudioManager.instance.SetChannelVolume(AudioManager.ChannelID.ENV, UIProgressBar.current.value);
        }
    }

    public void OnUpdateMusicVolume()
    {
        if (UIProgressBar.current != null)
        {
            AudioManager.instance.SetChannelVolume(AudioManager.ChannelID.BGM, UIProgressBar.current.value);
        }
    }

    public void OnSelectNextTempertureUnit()
    {
        // The new unit is only stored here and shown on the label; nothing in this class converts
        // temperatures.
        var targetEnum = currentTempertureEnum.Next();
        SetTemperatureUnitLabel(targetEnum);
        currentTempertureEnum = targetEnum;
    }

    public void OnSelectPreviousTempertureUnit()
    {
        var targetEnum = currentTempertureEnum.Previous();
        SetTemperatureUnitLabel(targetEnum);
        currentTempertureEnum = targetEnum;
    }

    public void OnSelectNextLanguage()
    {
        // TranslationManager is switched first, then the label is set from the same value, so the
        // label shows the language just applied.
        var targetEnum = TranslationManager.instance.currentLanguageType.Next();
        TranslationManager.instance.SetLanguageType(targetEnum);
        SetLanguageLabel(targetEnum);
    }

    public void OnSelectPreviousLanguage()
    {
        var targetEnum = TranslationManager.instance.currentLanguageType.Previous();
        TranslationManager.instance.SetLanguageType(targetEnum);
        SetLanguageLabel(targetEnum);
    }

    /// <summary>
    /// Unlike the base Init, this leaves the container alpha as it is and does not touch the
    /// sliders.
    /// </summary>
    public override void Init()
    {
        SetLanguageLabel(TranslationManager.instance.currentLanguageType);
        SetTemperatureUnitLabel(currentTempertureEnum);
    }
}
