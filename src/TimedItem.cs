using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the item for ItemConfig.Duration seconds after LastTrigger, then a cooldown of
/// HeroController.Instance.CoolDown.Amount seconds, and drives the HUD dial through both phases.
/// </summary>
public abstract class TimedItem : ActiveItem
{

	public bool isActive = false;
	public bool isInCooldown = false;


	public override bool IsTriggerable ()
	{
		return !isActive && !isInCooldown;
	}

	public override void TriggerUltimate ()
	{
		InitActive ();
	}

	public void TriggerUltimate (bool disableIdleAnimation)
	{
		InitActive ();
		if(disableIdleAnimation){
			HeroController.Instance.IsIdleAnimationPossible = false;
			HeroController.Instance.HeroAnimator.SetMoving ();
		}
	}

	public virtual void Update ()
	{
		// LastTrigger of 0 means never triggered, so it is treated as the inactive state rather
		// than a timestamp.
		if (IsLooted && LastTrigger > 0) {
			//active
			if (Time.time < LastTrigger + ItemConfig.Duration) {
				if (!isActive)
					InitActive ();
				// The dial empties while active: with Duration 10, 4 seconds in gives 1 - 0.4 =
				// 0.6.
				HeroController.Instance.activeItemUI.fillAmount = 1f - GetActivePercent ();
			}
			//cooldown
			else if (LastTrigger + ItemConfig.Duration < Time.time && Time.time < LastTrigger + ItemConfig.Duration + HeroController.Instance.CoolDown.Amount) {
				if (!isInCooldown)
					InitCoolDown ();
				// The dial fills during cooldown: with Duration 10 and cooldown 20, 15 seconds
				// after trigger gives (15 - 10) / 20 = 0.25.
				HeroController.Instance.activeItemUI.fillAmount = GetCooldownPercent ();
			}
			//inactive
			else if (LastTrigger + ItemConfig.Duration < Time.time && Time.time > LastTrigger + ItemConfig.Duration + HeroController.Instance.CoolDown.Amount && (isInCooldown || isActive)) {
				// Requiring isInCooldown or isActive keeps this from resetting the dial every frame
				// once the item is idle. An item still active here skipped the cooldown window (a
				// zero cooldown or one long frame), so it is stopped through the cooldown first.
				if (isActive)
					InitCoolDown ();
				InitInActive ();
			} 



		} else if (IsLooted && LastTrigger == 0) {
			if (isActive || isInCooldown)
				InitInActive ();
		}
	}

	/// <summary>
	/// Replaces the LastTrigger time with the defined lastTrigger value, e.g to match the states .. ;)
	/// </summary>
	/// <param name="lastTrigger">Last trigger.</param>
	public override void ReplaceOther (float lastTrigger)
	{
		base.ReplaceOther (lastTrigger);
		// A still-running item is cut short: LastTrigger is moved back so Duration ends now and a
		// full cooldown starts.
		if (Time.time < LastTrigger + ItemConfig.Duration) {
			LastTrigger = Time.time - ItemConfig.Duration;
			InitCoolDown ();
		}
		//cooldown
		else if (LastTrigger + ItemConfig.Duration < Time.time && Time.time < LastTrigger + ItemConfig.Duration + HeroController.Instance.CoolDown.Amount) {
			InitCoolDown ();
		}
		//inactive
		else if (LastTrigger + ItemConfig.Duration < Time.time && Time.time > LastTrigger + ItemConfig.Duration + HeroController.Instance.CoolDown.Amount) {
			InitInActive ();
		}
        else
        {
            InitInActive();
        }
	}

	//activatess active state
	void InitActive ()
	{
		isActive = true;
		HeroController.Instance.activeItemUI.fillClockwise = false;
		HeroController.Instance.activeItemUI.fillMethod = Image.FillMethod.Radial360;
		HeroController.Instance.activeItemUI.fillOrigin = (int)Image.Origin360.Top;
	}

	//activate cooldown state
	void InitCoolDown ()
	{
		// Entering cooldown always stops the item first, so the hero's shooting, sound and idle
		// animation are restored.
		StopItem ();
		isInCooldown = true;
		HeroController.Instance.activeItemUI.fillClockwise = true;

	}

	//activates inactive state
	void InitInActive ()
	{
		// The ready sound only plays when leaving cooldown, not when resetting an item that was
		// never used.
		if (isInCooldown)
			HeroController.Instance.PlayUltimateReadySound ();
		isInCooldown = false;
		isActive = false;
		HeroController.Instance.activeItemUI.fillAmount = 1f;

	}

	public virtual void StopItem ()
	{
		isActive = false;
		HeroController.Instance.IsIdleAnimationPossible = true;
		SoundEffectsHandler.Instance.StopSoundEffect ();
		HeroController.Instance.HeroShoot.IsDefaultShooting = true;
	}

	public float GetActivePercent ()
	{
		if (isActive) {
			return (Time.time - LastTrigger) / ItemConfig.Duration;
		}
		return 1f;
	}

	public float GetCooldownPercent ()
	{
		if (isInCooldown) {
			// Divides by the cooldown amount, so a zero cooldown gives an unusable value.
			return (Time.time - (LastTrigger + ItemConfig.Duration)) / HeroController.Instance.CoolDown.Amount;
		}
		return 0;

	}

	public override void Clear ()
	{
		StopAllCoroutines ();
	}

}
