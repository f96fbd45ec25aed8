/*
 * Projectile that spins rotationTarget about Z at RotationSpeed degrees per second; Reset clears
 * the speed, the angle and the target's rotation.
 */
using UnityEngine;

public class RotatingProjectile : Projectile {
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
		rotationTarget.rotation = Quaternion.identity;
		currentRotation = 0f;
	}
	
	void FixedUpdate() {
		base.FixedUpdate ();
		rotationTarget.rotation = Quaternion.Euler (0f, 0f, currentRotation);
		// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so the rate stays
		// per second.
		currentRotation += RotationSpeed * Time.deltaTime;
	}
}
