using System;
using UnityEngine;

/// <summary>
/// Shared helpers: language text, chance rolls, screen-shape checks and scene raycasts.
/// </summary>
public static class Common
{
    #region language

    /// <summary>
    /// The text for key from the shared language table, else from the lead's own table; a key in
    /// neither gives the key itself, so a missing text shows up as its key.
    /// </summary>
    public static string L(string key)
    {
        string value;
        if (GameDataManager.instance.LangeDic.TryGetValue(key, out value))
        {
            return value;
        }
        if (GameDataManager.instance.PrivateLangeDic.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }

    /// <summary>
    /// The owner's numbered text: the key is the owner's type name and n, e.g. "Character_1".
    /// </summary>
    public static string L(object owner, int index)
    {
        return L(owner.GetType().Name + "_" + index);
    }

    /// <summary>
    /// The text of a chat row; an id with no row gives the id as text.
    /// </summary>
    public static string GetChat(int id)
    {
        ChatData chat;
        if (GameDataManager.instance.chatDataDic.TryGetValue(id, out chat))
        {
            return chat.task;
        }
        Watchdog.LogWarning("Common", "Can't find chat\t" + id);
        return id.ToString();
    }

    /// <summary>
    /// The language text for key with the day put in for {0}, e.g. "Day {0}" gives "Day 3".
    /// </summary>
    public static string GetDayStr(string key, int day)
    {
        return string.Format(L(key), day);
    }

    /// <summary>
    /// Turns each pair of straight double quotes into opening and closing quotation marks, so
    /// "a" becomes “a”.
    /// </summary>
    public static string QuotationMark(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }
        var chars = text.ToCharArray();
        bool open = true;
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i] == '"')
            {
                chars[i] = open ? '“' : '”';
                open = !open;
            }
        }
        return new string(chars);
    }

    #endregion

    /// <summary>
    /// "l" when a lies to the left of b (smaller x), otherwise "r".
    /// </summary>
    public static string LeftOrRight(Vector3 a, Vector3 b)
    {
        return a.x < b.x ? "l" : "r";
    }

    /// <summary>
    /// True with chance p, 0 to 1; 1 or more always hits and 0 or less never does.
    /// </summary>
    public static bool RandomHit(float p)
    {
        if (p >= 1f)
        {
            return true;
        }
        return UnityEngine.Random.value < p;
    }

    #region device

    /// <summary>
    /// A 4:3-like screen (width/height under 1.4).
    /// </summary>
    public static bool isIpad()
    {
        return ChangeScal.ScreenRatio() < 1.4f;
    }

    /// <summary>
    /// A 2:1-like screen (width/height of 1.9 or more).
    /// </summary>
    public static bool isMIMix()
    {
        return ChangeScal.ScreenRatio() >= 1.9f;
    }

    #endregion

    #region scene

    /// <summary>
    /// True when a ray cast straight down from above the point hits something.
    /// </summary>
    public static bool HasGround(Vector3 pos)
    {
        RaycastHit hit;
        return Physics.Raycast(new Ray(pos + Vector3.up * 10f, Vector3.down), out hit, 20f);
    }

    /// <summary>
    /// A character counts as in a room while the desk it chose stands on a room map point.
    /// </summary>
    public static bool isInRoom(Character cha)
    {
        return cha.chooseDesk != null && cha.chooseDesk.mapPoint != null && cha.chooseDesk.mapPoint.isRoom;
    }

    /// <summary>
    /// The object under a screen point of the in-game camera, or null.
    /// </summary>
    public static GameObject Raycast(Vector3 screenPos)
    {
        RaycastHit hit;
        if (Physics.Raycast(CameraManager.instance.gameCamera.ScreenPointToRay(screenPos), out hit))
        {
            return hit.transform.gameObject;
        }
        return null;
    }

    /// <summary>
    /// A tap at a screen point of the in-game camera: click gets the hit, when there is one.
    /// </summary>
    public static void RaycastClick(Vector3 screenPos, Action<RaycastHit> click)
    {
        RaycastHit hit;
        if (Physics.Raycast(CameraManager.instance.gameCamera.ScreenPointToRay(screenPos), out hit))
        {
            if (click != null)
            {
                click(hit);
            }
        }
    }

    /// <summary>
    /// A tap at a screen point of the explore camera: click gets the object hit, when there is
    /// one.
    /// </summary>
    public static void ExploreRaycastClick(Vector3 screenPos, Action<GameObject> click)
    {
        RaycastHit hit;
        if (Physics.Raycast(CameraManager.instance.exploreCamera.ScreenPointToRay(screenPos), out hit))
        {
            if (click != null)
            {
                click(hit.transform.gameObject);
            }
        }
    }

    #endregion

    #region ui

    /// <summary>
    /// Moves the widgets under go so the lowest of them sits at depth and the others keep their
    /// order above it; calling it again with the same depth changes nothing.
    /// </summary>
    public static void SetDepth(GameObject go, int depth)
    {
        var widgets = go.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0)
        {
            return;
        }
        int min = int.MaxValue;
        foreach (var widget in widgets)
        {
            min = Mathf.Min(min, widget.depth);
        }
        foreach (var widget in widgets)
        {
            widget.depth += depth - min;
        }
    }

    /// <summary>
    /// A short pop: the object swells to 1.2 and settles back to 1 over 0.3 s, keeping the sign of
    /// each axis so a mirrored object stays mirrored.
    /// </summary>
    public static void TweenScaleChange(GameObject go)
    {
        Transform target = go.transform;
        iTween.ValueTo(go, iTween.Hash(
            "from", 1.2f,
            "to", 1f,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", new Action<object>(value =>
            {
                float v = (float)value;
                Vector3 scale = target.localScale;
                target.localScale = new Vector3(Mathf.Sign(scale.x) * v, Mathf.Sign(scale.y) * v, Mathf.Sign(scale.z) * v);
            })));
    }

    #endregion
}
