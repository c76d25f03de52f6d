/*
 * Drives one status badge. RefreshColorByGrade stores the grade, hides the badge at grade 0 or
 * below and otherwise shows sprite "<type>_<grade>". AnimateScale grows the badge from 1 to 1.3
 * over 0.3 s with iTween, then AnimateScaleEnd shrinks it back. isTweening stops a zero-grade
 * refresh from hiding the badge mid-pulse, and the end callback hides it if the grade is still 0
 * or below.
 */
using UnityEngine;
using System.Collections;
using System;

public class StateWidgetStatusController : MonoBehaviour {

    public enum StateType
    {
        MOOD,
        INJURY,
        SICK,
        HUNGRY
    }

    public UISprite UIS_currentStatusBack;
    public UISprite UIS_currentStatusCover;
    public UIWidget UIW_container;
    public StateType stateType;

    int grade = 0;
    bool isTweening = false;

    /// <summary>
    /// Gives the lowercase base name for each type; a value outside the switch yields an empty
    /// string.
    /// </summary>
    string GetSpriteNameByType(StateType targetType)
    {
        string spriteName = string.Empty;
        switch (targetType)
        {
            case StateType.SICK:
                spriteName = "sick";
                break;
            case StateType.MOOD:
                spriteName = "mood";
                break;
            case StateType.INJURY:
                spriteName = "injury";
                break;
            case StateType.HUNGRY:
                spriteName = "hungry";
                break;
        }

        return spriteName;
    }

    public void RefreshColorByGrade(int grade)
    {
        this.grade = grade;
        if (grade <= 0)
        {
            // While a pulse runs, the badge stays visible; AnimateScaleEnd hides it afterwards
            // using the stored grade.
            if (isTweening == false)
            {
                gameObject.SetActive(false);
            }
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        string gradeName = GetSpriteNameByType(stateType) + "_";
        // For example, SICK at grade 2 gives "sick_2".
        UIS_currentStatusBack.spriteName = gradeName + grade.ToString();
    }

    public void AnimateScale()
    {
        isTweening = true;
        Hashtable args = new Hashtable();
        // Both halves use a name built from the object's instance id, so each badge's tween is
        // named separately.
        args.Add("name", "AnimateScale" + this.gameObject.GetInstanceID());
        args.Add("from", 1f);
        args.Add("to", 1.3f);
        args.Add("time", 0.3f);
        args.Add("delay", 0f);
        args.Add("looptype", iTween.LoopType.none);
        args.Add("easetype", iTween.EaseType.easeInOutSine);
        args.Add("onupdate", new Action<object>((obj) =>
        {
            // iTween passes the current tweened value, which is applied as a uniform scale.
            this.gameObject.transform.localScale = Vector3.one * (float)obj;
        }));
        args.Add("oncomplete", new Action<object>((obj) =>
        {
            AnimateScaleEnd();
        }));
        iTween.ValueTo(gameObject, args);
    }

    public void AnimateScaleEnd()
    {
        Hashtable args = new Hashtable();
        args.Add("name", "AnimateScale" + this.gameObject.GetInstanceID());
        args.Add("from", 1.3f);
        args.Add("to", 1f);
        args.Add("time", 0.3f);
        args.Add("delay", 0f);
        args.Add("looptype", iTween.LoopType.none);
        args.Add("easetype", iTween.EaseType.easeInOutSine);
        args.Add("onupdate", new Action<object>((obj) =>
        {
            this.gameObject.transform.localScale = Vector3.one * (float)obj;
        }));
        args.Add("oncomplete", new Action<object>((obj) =>
        {
            isTweening = false;
            if (grade <= 0)
            {
                gameObject.SetActive(false);
            }
        }));
        iTween.ValueTo(gameObject, args);
    }
}
