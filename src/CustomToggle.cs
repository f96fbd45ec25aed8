/*
 * A Toggle that runs the base selection handling first, then shows selectIndicator at partial
 * opacity while selected and hides it again on deselect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomToggle : Toggle
{
    public Image selectIndicator;

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        this.selectIndicator.color = new Color(1, 1, 1, 0.2392157f);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        this.selectIndicator.color = new Color(1, 1, 1, 0f);
    }
}
