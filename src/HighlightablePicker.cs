/*
 * Focusable picker whose left and right keys press its own arrow buttons instead of moving focus,
 * while up and down still navigate. Focus shows as indicator alpha 61/255, about 0.24.
 */
using UnityEngine.UI;
using UnityEngine;

public class HighlightablePicker : Highlightable
{
    public Image highlightIndicator;

    public Button leftButton;
    public Button rightButton;

    public override void SetFocus()
    {
        base.SetFocus();
        highlightIndicator.color = new Color(highlightIndicator.color.r, highlightIndicator.color.g, highlightIndicator.color.b, 61.0f / 255.0f);
    }

    public override void RemoveFocus()
    {
        base.RemoveFocus();
        highlightIndicator.color = new Color(highlightIndicator.color.r, highlightIndicator.color.g, highlightIndicator.color.b, 0);
    }

    /// <summary>
    /// Left empty so base.Update never moves focus sideways away from a picker.
    /// </summary>
    public override void HandleLeft() { }

    public override void HandleRight() { }

    public override void Update()
    {
        base.Update();

        // Checked again after base.Update, which may have just moved focus up or down.
        if (HasFocus)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                leftButton.onClick.Invoke();
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                rightButton.onClick.Invoke();
            }
        }
    }

}
