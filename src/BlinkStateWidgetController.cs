using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the sick, injury and mood icons of the state widgets blink together while a drug for that
/// state is pending (the widget's isSickBlink, isInjuryBlink and isMoodBlink).
/// </summary>
public class BlinkStateWidgetController : MonoBehaviour
{
    private static BlinkStateWidgetController _instance;
    /// <summary>
    /// Created on first access on a new GameObject if the scene has none.
    /// </summary>
    public static BlinkStateWidgetController instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("[BlinkStateWidgetController]");
                _instance = go.AddComponent<BlinkStateWidgetController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Seconds from full to faded and back.
    /// </summary>
    public float blinkTime = 1f;

    private List<StateWidget> blinkWidgets = new List<StateWidget>();
    private float blinkTimer;

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Collects the home and explore state widgets that have something to blink and restarts the
    /// blink so they stay in step.
    /// </summary>
    public void RefreshState()
    {
        blinkWidgets.Clear();
        if (GameManager.instance.user != null)
        {
            foreach (Character cha in GameManager.instance.user.chas)
            {
                AddBlinkWidget(cha.stateWidget);
            }
        }
        ExploreRecView exploreView = UIController.instance.GetUI<ExploreRecView>();
        if (exploreView != null)
        {
            AddBlinkWidget(exploreView.stateWidget);
        }
        blinkTimer = 0f;
    }

    private void AddBlinkWidget(StateWidget widget)
    {
        if (widget != null && (widget.isSickBlink || widget.isInjuryBlink || widget.isMoodBlink) && !blinkWidgets.Contains(widget))
        {
            blinkWidgets.Add(widget);
        }
    }

    void Update()
    {
        if (blinkWidgets.Count == 0)
        {
            return;
        }
        blinkTimer = (blinkTimer + Time.deltaTime) % blinkTime;
        // 1 at the start of each blink, 0 halfway, 1 again at the end.
        float alpha = Mathf.Abs(blinkTimer / blinkTime * 2f - 1f);
        foreach (StateWidget widget in blinkWidgets)
        {
            if (widget == null)
            {
                continue;
            }
            if (widget.isSickBlink)
            {
                widget.sick.UIW_container.alpha = alpha;
            }
            if (widget.isInjuryBlink)
            {
                widget.injury.UIW_container.alpha = alpha;
            }
            if (widget.isMoodBlink)
            {
                widget.mood.UIW_container.alpha = alpha;
            }
        }
    }
}
