/*
 * Projectile that, after StartShooting, fires ShootCount volleys of Bullets pooled bullets, one
 * volley every ShootEvery seconds, then recycles itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShootingProjectile : Projectile {
	#region Variables
	[Header ("Prefabs")]
	public GameObject bulletPrefab;

	private GameObject bulletGO;
	private Projectile projectile;
	private Vector2 speed = new Vector2 (0f, 2.5f);
	#endregion

	#region Properties
	public int Bullets { get; set; }
	public float ShootEvery { get; set; }
	public float BulletsDamage { get; set; }
	public int ShootCount { get; set; }
	#endregion

	public override void Reset () {
		base.Reset ();
	}

	public void StartShooting () {
		// Stopping first makes a repeat call restart the count from zero instead of running two
		// volley loops.
		StopAllCoroutines ();
		StartCoroutine (Shoot ());
	}

	void FixedUpdate() {
		base.FixedUpdate ();
	}

	private IEnumerator Shoot () {
		int shots = 0;
		while (true) {
			if (shots < ShootCount) {
				yield return new WaitForSeconds (ShootEvery);
				// Bullets are spaced evenly from a random start angle. For example, 4 bullets
				// starting at 30 go to 30, 120, 210 and 300 degrees.
				float angle = Random.Range (0f, 90f);
				for (int i = 0; i < Bullets; i++) {
					bulletGO = bulletPrefab.Spawn (transform.position, Quaternion.Euler (0, 0, angle));
					projectile = bulletGO.GetComponent<Projectile>();
					// Reset runs before Damage and MoveSpeed are set, so it cannot overwrite them.
					projectile.Reset ();
					projectile.Damage = BulletsDamage;
					projectile.MoveSpeed = speed;
					angle += 360f / Bullets;
				}
				shots++;
			} else {
				// With a ShootCount of 0 or less, this runs on the first pass and the projectile
				// recycles at once.
				StopAllCoroutines ();
				this.gameObject.Recycle ();
				break;
			}
		}
		yield return null;
	}
}
