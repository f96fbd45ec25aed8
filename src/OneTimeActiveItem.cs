/*
 * Active item whose cooldown is drawn on the hero's radial active-item image. After a trigger,
 * Update marks the item as cooling down and fills the image with the elapsed fraction. When the
 * cooldown passes, it resets the fill to full and plays the ready sound. IsTriggerable refuses use
 * while isInCooldown is set.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class OneTimeActiveItem : ActiveItem {

	#region Variables
	public bool isInCooldown;
	#endregion

	public override bool IsTriggerable () {
		return !isInCooldown;
	}

	public override void TriggerUltimate () {
		HeroController.Instance.activeItemUI.fillClockwise = false;
		HeroController.Instance.activeItemUI.fillMethod = Image.FillMethod.Radial360;
		HeroController.Instance.activeItemUI.fillOrigin = (int) Image.Origin360.Top;
	}

	#region UnityCallbacks
	public virtual void Update () {
		// A LastTrigger of 0 means the item has not been triggered, so nothing updates. Cooldown
		// length comes from the hero's CoolDown.Amount, not from the item config.
		if (LastTrigger > 0 && IsLooted) {
			if (Time.time < LastTrigger + HeroController.Instance.CoolDown.Amount) {
				if (!this.isInCooldown) {
					this.InitCoolDown ();
				}
				HeroController.Instance.activeItemUI.fillAmount = GetCooldownPercent ();
			} else {
				// When the time lands exactly on the end, neither branch runs; the state changes
				// on a later frame.
				if (Time.time > LastTrigger + HeroController.Instance.CoolDown.Amount) {
					if (isInCooldown) {
						this.InitInActive();
					}
				}
			}
		}
	}
	#endregion

	public override void ReplaceOther (float lastTrigger) {
		base.ReplaceOther (lastTrigger);
		// Restores state from an earlier trigger. Past Duration but within Duration plus the
		// cooldown, the item enters cooldown. Past both, it becomes ready. Still inside Duration,
		// nothing changes.
		if (LastTrigger + ((ActiveItemConfig) ItemConfig).Duration < Time.time && Time.time < LastTrigger + ((ActiveItemConfig) ItemConfig).Duration + HeroController.Instance.CoolDown.Amount) {
			InitCoolDown ();
		} else if (LastTrigger + ((ActiveItemConfig) ItemConfig).Duration < Time.time && Time.time > LastTrigger + ((ActiveItemConfig) ItemConfig).Duration + HeroController.Instance.CoolDown.Amount) {
			InitInActive ();
		}
	}

	#region Init User Interface
	private void InitCoolDown () {
		isInCooldown = true;
		HeroController.Instance.activeItemUI.fillClockwise = true;
	}

	private void InitInActive () {
		if (isInCooldown) {
			HeroController.Instance.PlayUltimateReadySound ();
		}
		isInCooldown = false;
		HeroController.Instance.activeItemUI.fillAmount = 1f;
	}

	public float GetCooldownPercent () {
		if (isInCooldown) {
			// Example: a cooldown of 10 and 4 seconds since LastTrigger gives 0.4.
			return (Time.time - LastTrigger) / HeroController.Instance.CoolDown.Amount;
		} else {
			return 0f;
		}
	}
	#endregion
}
