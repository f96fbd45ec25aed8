using UnityEngine;

public class SeekingProjectile : Projectile {
	#region Properties
	public EnemyController Target { get; set; }
	#endregion

	public override void Reset () {
		base.Reset ();
		Target = null;
		transform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// Retargets whenever the target is gone or dead; a destroyed Unity object tests as false.
	/// </summary>
	public override void FixedUpdate () {
		// acquire target
		if (!Target || Target.IsDead) {
			Target = EnemyUtils.FindNearestEnemy (transform.position);
		}

		//aim towards target, if any enemy is left; else fly on as aimed
		if (Target) {
			Quaternion lookTo = Quaternion.LookRotation (transform.position - Target.transform.position, Vector3.forward);
			lookTo.x = 0f;
			lookTo.y = 0f;
			transform.rotation = lookTo;
		}
		
		//move towards target
		transform.Translate (MoveSpeed * Time.deltaTime);
	}
}
