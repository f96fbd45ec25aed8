/*
 * Base class for arrow-key focus. Each instance links to up to four neighbours, and while it has
 * focus its Update checks the arrow keys and hands focus to the neighbour in that direction.
 * Subclasses override SetFocus and RemoveFocus for visuals, and the Handle methods to repurpose
 * keys.
 */
using UnityEngine;
using System.Collections;

public abstract class Highlightable : MonoBehaviour
{
    public Highlightable navigateLeft;
    public Highlightable navigateRight;
    public Highlightable navigateUp;
    public Highlightable navigateDown;

    public bool HasFocus { get; private set; }

    public virtual void SetFocus()
    {
        StartCoroutine(SetFocusInternal());
        Debug.Log(name + " -> SetFocus");
    }

    public virtual void RemoveFocus()
    {
        HasFocus = false;
        Debug.Log(name + " -> RemoveFocus");
    }

    /// <summary>
    /// Every instance starts unfocused; because RemoveFocus is virtual, subclass visuals are reset
    /// here too.
    /// </summary>
    public virtual void Awake()
    {
        RemoveFocus();
    }

    public virtual void HandleLeft()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            if (navigateLeft != null)
            {
                RemoveFocus();
                navigateLeft.SetFocus();
            }
        }
    }

    public virtual void HandleRight()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (navigateRight != null)
            {
                RemoveFocus();
                navigateRight.SetFocus();
            }
        }
    }

    public virtual void HandleUp()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            if (navigateUp != null)
            {
                RemoveFocus();
                navigateUp.SetFocus();
            }
        }
    }

    public virtual void HandleDown()
    {
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (navigateDown != null)
            {
                RemoveFocus();
                navigateDown.SetFocus();
            }
        }
    }


    public virtual void Update()
    {
        if (HasFocus)
        {
            HandleLeft();
            HandleRight();
            HandleUp();
            HandleDown();
        }
    }

    /// <summary>
    /// Focus is granted only at the end of the frame. The arrow press that moved focus here is
    /// still down during this frame, so without the wait this object's Update could act on it and
    /// pass focus straight on again.
    /// </summary>
    IEnumerator SetFocusInternal()
    {
        yield return new WaitForEndOfFrame();
        HasFocus = true;
    }

}
