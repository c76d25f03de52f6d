/*
 * Sets the scene light by game hour. The integer overload picks a color and a target intensity,
 * and the float overload tweens the light from its current intensity to that value linearly over 2
 * seconds with iTween. The instance is set in OnEnable.
 */
using UnityEngine;
using System.Collections;

public class LightEffectManager : MonoBehaviour
{
    public static LightEffectManager instance;

    public Light sceneLight;

    void Awake()
    {
    }

    void OnEnable()
    {
        instance = this;
    }

    public void SetLightEffect(int currentHour)
    {
        // Hours are counted from 8, so hour 8 gives 0.
        int dayHour = currentHour - 8;
        float startValue = .0f;
        float maxValue = .8f;
        if (dayHour < 6)
        {
            sceneLight.color = new Color(56f / 255f, 120f / 255f, 154f / 255f, 1.0f);
            // Cool color, with intensity falling from 0.8 at hour 8. For example, hour 11 gives
            // dayHour 3 and 0.8 × 0.5 = 0.4.
            startValue = maxValue * (1 - dayHour / 6f);
        }
        else if (dayHour == 12)
        {
            sceneLight.color = new Color(56f / 255f, 120f / 255f, 154f / 255f, 1.0f);
            startValue = maxValue;
        }
        else if (dayHour == 6)
        {
            sceneLight.color = new Color(56f / 255f, 120f / 255f, 154f / 255f, 1.0f);
            startValue = .0f;
        }
        else
        {
            sceneLight.color = new Color(190f / 255f, 130f / 255f, 65f / 255f, 1.0f);
            // Warm color, with intensity rising after hour 14. For example, hour 17 gives dayHour
            // 9 and 0.8 × 0.5 = 0.4.
            startValue = maxValue * ((dayHour - 6f) / 6f);
        }
        SetLightEffect(startValue);
    }

    public void SetLightEffect(float value)
    {
        Hashtable ht = new Hashtable();
        ht.Add("name", "SetLightEffect");
        ht.Add("from", sceneLight.intensity);
        ht.Add("to", value);
        ht.Add("time", 2f);
        ht.Add("easetype", iTween.EaseType.linear);
        // Each interpolated value iTween produces is written straight into the light's intensity.
        ht.Add("onupdate", (System.Action<object>)((obj) =>
        {
            sceneLight.intensity = (float)obj;
        }));
        iTween.ValueTo(gameObject, ht);
    }
}
