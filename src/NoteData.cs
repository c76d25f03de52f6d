/*
 * Holds one day's note timelines and merges entries that share timeStr and pointStr. It is saved
 * as JSON through the NoteData_s form and rebuilt by deserializing each stored timeline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class NoteData:ISerializeData
{
    public int day;
    public  List<NoteTimeLineData> timeLines = new List<NoteTimeLineData>();

    public NoteData()
    {

    }

    /// <summary>
    /// The caller's list is kept by reference, and entries passed here are not merged.
    /// </summary>
    public NoteData(List<NoteTimeLineData> timeLines)
    {
        this.timeLines = timeLines;
    }

    public void AddTimeLine(NoteTimeLineData dt)
    {
        // An entry with the same time and point is fused into the existing one. Entries added this
        // way therefore stay unique per time and point pair.
        NoteTimeLineData existing = GetTimeLineData(dt);
        if (existing != null)
        {
            existing.Fuse(dt);
            return;
        }
        timeLines.Add(dt);
    }

    NoteTimeLineData GetTimeLineData(NoteTimeLineData data)
    {
        // Matching needs both strings equal; a null timeStr on an existing entry would throw in
        // Equals.
        return timeLines.Find((NoteTimeLineData dt) => { return dt.timeStr.Equals(data.timeStr) && dt.pointStr.Equals(data.pointStr); });
    } 

    public string SerializValue()
    {
        return JsonUtility.ToJson(new NoteData_s(this));
    }

    public void DeSerializValue(string value)
    {
        NoteData_s s = JsonUtility.FromJson<NoteData_s>(value);
        this.day = s.day;
        // The saved timelines replace any already held.
        timeLines.Clear();
        // Each stored item is rebuilt into a fresh NoteTimeLineData through its own
        // DeSerializValue.
        foreach (var x in s.timeLines)
        {
            NoteTimeLineData dt = new NoteTimeLineData();
            dt.DeSerializValue(x);
            timeLines.Add(dt);
        }
    }
}
