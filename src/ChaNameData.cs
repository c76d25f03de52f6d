/*
 * Parses one data row through ProcessParameter and keeps its string as the name for all three
 * languages. GetName returns the field for GameManager.language.
 */
using UnityEngine;

public class ChaNameData : GameBaseData
{
    public string zhtw;
    public string zhcn;
    public string en;

    public ChaNameData(string param)
    {
        ProcessParameter(param);
        // i and s are filled by ProcessParameter; the same s goes into every language field.
        id = i;
        zhtw = s;
        zhcn = s;
        en = s;
    }

    /// <summary>
    /// according current language return string
    /// </summary>
    /// <returns>The name.</returns>
    public string GetName()
    {
        if (GameManager.language == LanguageType.zhcn) //chinese simple
        {
            return zhcn;
        }
        else if (GameManager.language == LanguageType.zhtw) //chinese traditional
        {
            return zhtw;
        }
        else if (GameManager.language == LanguageType.en) //english
        {
            return en;
        }

        // Any language other than the three listed falls back to the traditional Chinese text.
        return zhtw;
    }
}
