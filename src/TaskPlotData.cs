/*
 * Plot text for a task: a message, two confirm/cancel choices, and win, progress and complete
 * messages. These are read after the localized plot text is looked up and handed to
 * ProcessParameter.
 */
using System;

public class TaskPlotData : GameBaseData
{
    public string plotMessage;

    public TaskPlotChoice choice;

    public TaskPlotChoice twoChoice;

    public string winMessage;

    public string progressMessage;

    public string completeMessage;

    public TaskPlotData(string parameter) : base(parameter)
    {
        var languageValue = string.Empty;
        SetPrivateLanguageValue("TaskPlotInfo_" + id + "_Value", ref languageValue);
        ProcessParameter(languageValue);
        plotMessage = s;
        choice = new TaskPlotChoice();
        var labels = s.Split('#');
        // Needs exactly two parts, e.g. "Go#Stay" sets confirm Go and cancel Stay, while "Go" or
        // "a#b#c" leaves both labels null.
        if (labels.Length == 2)
        {
            choice.confirmLabel = labels[0];
            choice.cancelLabel = labels[1];
        }

        choice.confirmMessage = s;
        choice.cancelMessage = s;
        winMessage = s;
        progressMessage = s;
        completeMessage = s;
        twoChoice = new TaskPlotChoice();
        var twoLabels = s.Split('#');
        // Same two-part rule as the first choice.
        if (twoLabels.Length == 2)
        {
            twoChoice.confirmLabel = twoLabels[0];
            twoChoice.cancelLabel = twoLabels[1];
        }

        twoChoice.confirmMessage = s;
        twoChoice.cancelMessage = s;
    }
}

/// <summary>
/// Labels and messages for one choice.
/// </summary>
public class TaskPlotChoice
{
    public string confirmLabel;

    public string cancelLabel;

    public string confirmMessage;

    public string cancelMessage;
}
