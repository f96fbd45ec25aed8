using UnityEngine;

/// <summary>
/// Brings the hero back once: after the dying animation it plays the resurrection, then revives
/// the hero with one heart.
/// </summary>
public class ExtraLifeItem : ResurrectItem {

	public bool Used { get; private set; }

	public override bool ResurrectPossible () {
		return !Used;
	}

	public override void DyingDone () {
		GameController.Instance.HeroResurrects ();
		HeroController.Instance.HeroAnimator.TriggerResurrect ();
	}

	public override void ResurrectDone () {
		Used = true;
		HeroHealth health = HeroController.Instance.HeroHealth;
		health.Revive (health.TotalHealth, 1f, 0f);
		GameController.Instance.HeroResurrected ();
	}
}
