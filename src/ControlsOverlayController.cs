/*
 * Closes the controls overlay through menuController as soon as any InControl device button or any
 * keyboard key is pressed, checked every frame.
 */
using System;
using UnityEngine;

using InControl;

public class ControlsOverlayController : MonoBehaviour
{
    public MenuScreenController menuController;

	public Action OnHideCallback { get; set; }

    void Update () {
        var mainControl = InputManager.ActiveDevice.AnyButton;

        if (mainControl.WasPressed || Input.anyKeyDown)
        {
            Debug.Log ("ControlsOverlayController -> Update: HideControlsOverlay");
            this.menuController.HideControlsOverlay ();
        }
    }
}
