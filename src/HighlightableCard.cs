/*
 * Enlarges toScale to 1.2 while focused and restores scale 1 on losing focus; toScale must be
 * assigned because Awake already calls RemoveFocus.
 */
using UnityEngine;

public class HighlightableCard : Highlightable
{
    public Transform toScale;

    public override void SetFocus()
    {
        base.SetFocus();
        toScale.localScale = new Vector2(1.2f, 1.2f);
    }

    public override void RemoveFocus()
    {
        base.RemoveFocus();
        toScale.localScale = new Vector2(1f, 1f);
    }
}
