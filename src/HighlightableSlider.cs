/*
 * Focusable slider: holding left or right changes the Slider on the same object, and focus shows
 * as the indicator at alpha 61/255.
 */
using UnityEngine.UI;
using UnityEngine;

public class HighlightableSlider : Highlightable
{
    public Image highlightIndicator;
    Slider innerSlider;

    public override void Awake()
    {
        base.Awake();
        // Fetched after base.Awake; the Slider must sit on this same GameObject.
        innerSlider = GetComponent<Slider>();
    }

    public override void HandleLeft() { }

    public override void HandleRight() { }

    public override void Update()
    {
        base.Update();

        if (HasFocus)
        {
            // Uses GetKey, not GetKeyDown, so the value moves by deltaTime on every frame the key
            // is held, one unit per second; a 0–1 slider crosses its range in about a second.
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                innerSlider.value -= Time.deltaTime;
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                innerSlider.value += Time.deltaTime;
            }
        }
    }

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

}
