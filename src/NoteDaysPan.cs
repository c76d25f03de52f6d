/*
 * Shows a scrollable list of day labels in reverse order of allDays and keeps one day selected by
 * swapping its background sprite. Labels are pooled: three are made in Awake, more are created as
 * needed, and all are hidden at the start of each SetData. Picking a different day updates the
 * header text and invokes onDaysChange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NoteDaysPan : MonoBehaviour
{
    [SerializeField] private UILabel myDayTxt;
    [SerializeField] private GameObject myDayPre;
    [SerializeField] private UIGrid myDayGrid;
    [SerializeField] private UIScrollView myDayScrollView;

    public Action<string> onDaysChange;

    private List<UILabel> daysList = new List<UILabel>();
    private List<string> allDays;
    private string dayStr;

    private UISprite lastSP;

    private void Awake()
    {
        // Three labels are created up front for the pool.
        for (int i = 0; i < 3; i++)
        {
            daysList.Add(CreateItem());
        }
    }

    private void OnEnable()
    {
        ScrollReset();
    }

    public void SetData(List<string> allDays, string initDayKey = "")
    {
        this.allDays = allDays;
        ResetData();
        UILabel lbl;
        int count = 0;
        // Walks allDays backwards, so ["d1","d2","d3"] fills the labels in the order d3, d2, d1.
        for (int i = allDays.Count - 1; i >= 0; i--)
        {
            if (count < daysList.Count)
            {
                lbl = daysList[count];
            }
            else
            {
                lbl = CreateItem();
                daysList.Add(lbl);
            }
            lbl.text = allDays[i];
            lbl.gameObject.SetActive(true);
            count++;
        }
        myDayGrid.Reposition();
        ScrollReset();

        // Without initDayKey the selection defaults to allDays[0], which is placed last in the
        // grid. allDays must not be empty.
        if (string.IsNullOrEmpty(initDayKey))
        {
            dayStr = allDays[0];
        }
        else
        {
            dayStr = initDayKey;
        }
        myDayTxt.text = dayStr;
        // The previous highlight is turned off before the label whose text matches dayStr gets the
        // selected sprite.
        if (lastSP != null)
        {
            lastSP.spriteName = "13_1";
        }
        lastSP = BgFromLBL(daysList.Find(a => a.text == dayStr));
        lastSP.spriteName = "13";
    }
    private void ScrollReset()
    {
        if (allDays != null)
        {
            myDayScrollView.ResetPosition();
            // More than nine days puts the scrollbar value at 1; otherwise it is 0.
            myDayScrollView.verticalScrollBar.value = allDays.Count > 9 ? 1 : 0;
        }

    }
    private UISprite BgFromLBL(UILabel lbl)
    {
        return lbl.GetComponentInChildren<UISprite>();
    }

    public void DayClick(UILabel label)
    {
        // Clicking the day that is already selected plays no sound and fires no callback.
        if (label.text == dayStr)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_select_d);

        if (lastSP != null)
        {
            lastSP.spriteName = "13_1";
        }
        lastSP = BgFromLBL(label);
        lastSP.spriteName = "13";

        dayStr = label.text;
        myDayTxt.text = dayStr;

        // The callback fires only when the selection actually changes.
        if (onDaysChange != null)
        {
            onDaysChange(dayStr);
        }
    }

    public void ClosePanBtnClick()
    {
        AudioManager.PlaySFX(SoundID.UI_select_d);
    }

    public void OpenPanBtnClick()
    {
        AudioManager.PlaySFX(SoundID.UI_select_d);
    }

    public string dayKey
    {
        get { return dayStr; }
    }

    private void ResetData()
    {
        foreach (UILabel label in daysList)
        {
            label.gameObject.SetActive(false);
        }
    }

    private UILabel CreateItem()
    {
        UILabel lbl = Instantiate(myDayPre).GetComponent<UILabel>();
        // New labels are parented to the grid at the origin with unit scale and stay hidden until
        // SetData fills them.
        lbl.transform.parent = myDayGrid.transform;
        lbl.transform.localPosition = Vector3.zero;
        lbl.transform.localScale = Vector3.one;
        lbl.gameObject.SetActive(false);
        return lbl;
    }
}
