using System.Globalization;
using UnityEngine;

/// <summary>
/// Base of every table row. A row is one line of a '|'-separated table: column 0 is the id and
/// column 1 the name, and a subclass reads the columns after them in order through the cursor
/// readers i, s and f (ParseNextInt, ParseString and ParseBool in the item tables). A column past
/// the end of the row reads as empty, so a missing trailing column gives "" as a string and 0 as a
/// number.
/// </summary>
public class GameBaseData
{
    public int id;
    public string name;
    /// <summary>
    /// Unique per row object, copies included: a counter followed by the row's type.
    /// </summary>
    public string onlyId;
    public static int onlyIdIndex;

    protected string[] pars = new string[0];
    /// <summary>
    /// Cursor into pars: the column the next read takes.
    /// </summary>
    protected int index;

    protected GameBaseData()
    {
    }

    public GameBaseData(string parameter)
    {
        InitIdAndName(parameter);
    }

    protected GameBaseData(GameBaseData self)
    {
        id = self.id;
        name = self.name;
        pars = self.pars;
        index = self.index;
        onlyId = onlyIdIndex + "\t" + GetType().ToString();
        onlyIdIndex++;
    }

    /// <summary>
    /// Splits the row, reads the id and the name and swaps the name for its language text.
    /// </summary>
    protected virtual void InitIdAndName(string parameter)
    {
        ProcessParameter(parameter);
        id = i;
        name = s;
        RefreshName();
        onlyId = onlyIdIndex + "\t" + GetType().ToString();
        onlyIdIndex++;
    }

    /// <summary>
    /// Splits a '|'-separated text into columns and puts the cursor on the first one, without
    /// reading any of them.
    /// </summary>
    protected void ProcessParameter(string parameter)
    {
        pars = (parameter ?? string.Empty).Split('|');
        index = 0;
    }

    #region cursor readers

    /// <summary>
    /// The next column as it stands in the row (a trailing '\r' is kept), or "" past the end.
    /// </summary>
    protected string s
    {
        get
        {
            string value = index < pars.Length ? pars[index] : string.Empty;
            index++;
            return value;
        }
    }

    /// <summary>
    /// The next column as an int; an empty column is 0.
    /// </summary>
    protected int i
    {
        get { return ParseInt(s); }
    }

    /// <summary>
    /// The next column as a float with '.' as the decimal point; an empty column is 0.
    /// </summary>
    protected float f
    {
        get
        {
            string value = s.Trim();
            return value.Length == 0 ? 0f : float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }

    protected string ParseString
    {
        get { return s; }
    }

    protected int ParseNextInt
    {
        get { return i; }
    }

    /// <summary>
    /// The next column as a flag: 0 is false and any other number true; True/False are read too.
    /// An empty column is false.
    /// </summary>
    protected bool ParseBool
    {
        get
        {
            string value = s.Trim();
            bool flag;
            if (bool.TryParse(value, out flag))
            {
                return flag;
            }
            return ParseInt(value) != 0;
        }
    }

    /// <summary>
    /// An empty or blank text is 0; anything else must be an int.
    /// </summary>
    protected static int ParseInt(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return 0;
        }
        return int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    #endregion

    #region language

    /// <summary>
    /// Looks the name up as "TypeName_id_Name" in the language table; the table column stays when
    /// the key is missing.
    /// </summary>
    public virtual void RefreshName()
    {
        SetLanguageValue(GetType().Name + "_{0}_Name", ref name);
    }

    /// <summary>
    /// Looks a description up as "TypeName_id_Desc" in the language table; it stays as it is when
    /// the key is missing.
    /// </summary>
    protected void RefreshDesc(ref string desc)
    {
        SetLanguageValue(GetType().Name + "_{0}_Desc", ref desc);
    }

    /// <summary>
    /// "{0}" in key is replaced by the id. The value is replaced only when the shared language
    /// table has the key.
    /// </summary>
    protected void SetLanguageValue(string key, ref string value)
    {
        string text;
        if (GameDataManager.instance.LangeDic.TryGetValue(string.Format(key, id), out text))
        {
            value = text;
        }
    }

    /// <summary>
    /// As SetLanguageValue, from the lead's own language table.
    /// </summary>
    protected void SetPrivateLanguageValue(string key, ref string value)
    {
        string text;
        if (GameDataManager.instance.PrivateLangeDic.TryGetValue(string.Format(key, id), out text))
        {
            value = text;
        }
    }

    /// <summary>
    /// Chat id 0 means no chat, and counts as found.
    /// </summary>
    protected bool hasChat(int chatId)
    {
        return chatId == 0 || GameDataManager.instance.chatDataDic.ContainsKey(chatId);
    }

    #endregion

    /// <summary>
    /// Logs missing references of the row; the base row has none to check.
    /// </summary>
    public virtual void Check()
    {
    }

    public string PrintSelfStr()
    {
        return GetType().Name + "\t" + id + "\t" + name + "\t" + string.Join("|", pars);
    }

    public void PrintSelf()
    {
        Debug.Log(PrintSelfStr());
    }
}
