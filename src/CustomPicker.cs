/*
 * A selectable picker where left and right navigation click the previous and next buttons instead
 * of moving focus. Any other direction falls through to the normal Selectable navigation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomPicker : Selectable{
    public Button previousBtn;
    public Button nextBtn;

    public Image highlightIndicator;

    private Button SelfBtn { get; set; }

    void Update()
    {
    }

    public void OnSelect()
    {
        // The indicator shows at about 24% opacity while selected and is fully transparent
        // otherwise.
        this.highlightIndicator.color = new Color(1, 1, 1, 0.2392157f);
    }

    public void OnDeselect()
    {
        this.highlightIndicator.color = new Color(1, 1, 1, 0);
    }

    public override void OnMove(AxisEventData eventData)
    {
        if(eventData.moveDir == MoveDirection.Left)
		{
			this.previousBtn.onClick.Invoke();
		}
		else if(eventData.moveDir == MoveDirection.Right)
		{
			this.nextBtn.onClick.Invoke();
		}
        else
        {
            base.OnMove(eventData);
        }
    }
}
