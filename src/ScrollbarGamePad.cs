using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A Scrollbar driven by pad or keys: up and down scroll it, left and right leave it.
/// </summary>
public class ScrollbarGamePad : Scrollbar
{
    public float step = 0.1f;

    public override void OnMove(AxisEventData eventData)
    {
        if (eventData.moveDir == MoveDirection.Up)
        {
            value += step;
        }
        else if (eventData.moveDir == MoveDirection.Down)
        {
            value -= step;
        }
        else
        {
            base.OnMove(eventData);
        }
    }
}
