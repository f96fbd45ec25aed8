/*
 * Chain-seeking projectile that also spins rotationTarget about Z at RotationSpeed degrees per
 * second. Reset zeroes the speed and angle, and each enable moves it to the hero's laser spawn
 * point.
 */
using UnityEngine;

public class RotatingChainSeekingProjectile : ChainSeekingProjectile {
    #region Variables
    [Header ("Links")]
	public Transform rotationTarget;
	private float currentRotation = 0f;
	#endregion
	
	#region Properties
	public float RotationSpeed { get; set; }
	#endregion

	public override void Reset () {
		base.Reset ();
		RotationSpeed = 0f;
		currentRotation = 0f;
	}

	public override void FixedUpdate () {
		base.FixedUpdate ();
		rotationTarget.rotation = Quaternion.Euler (0f, 0f, currentRotation);
		// The angle is applied before it is advanced, so each step shows the previous tick's
		// value; fixedDeltaTime matches the FixedUpdate cadence.
		currentRotation += RotationSpeed * Time.fixedDeltaTime;
	}

	#region UnityCallbacks
	private void OnDisable () {
	}

	private void OnEnable () {
		this.transform.position = HeroController.Instance.HeroShoot.lazerSpawn.position;
	}
	#endregion
}
