/*
 * Button that tints its optional label and icon to match its interactable state: activeColor when
 * usable, and inActiveColor, at alpha 35/255, when not.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconButton : Button
{
    public Text label;
    public Image icon;

    public Color activeColor = new Color(1f, 1f, 1f, 1f);
    public Color inActiveColor = new Color(1f, 1f, 1f, 35.0f / 255.0f);
    /// <summary>
    /// Changing interactable by any other route leaves the tints stale; a missing label or icon is
    /// skipped.
    /// </summary>
    public void SetInteractable(bool _interactable)
    {
        interactable = _interactable;
        if (_interactable)
        {
            if (label)
            {
                label.color = activeColor;
            }

            if (icon)
            {
                icon.color = activeColor;
            }
        }
        else
        {
            if (label)
            {
                label.color = inActiveColor;
            }

            if (icon)
            {
                icon.color = inActiveColor;
            }

        }
    }

    /// <summary>
    /// Applies the initial interactable value so the tints match from the start.
    /// </summary>
    void Awake()
    {
        SetInteractable(interactable);
    }
}
