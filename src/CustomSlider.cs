/*
 * Extends Unity's Slider with a public OnMouseUp method and keeps all the base behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class CustomSlider : Slider{
    public void OnMouseUp()
    {
    }
}
