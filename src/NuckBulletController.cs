/*
 * Moves a bullet down at 2 units per second and, once it is below the bottom screen edge, snaps it
 * back to its container's origin so it loops.
 */
using UnityEngine;

public class NuckBulletController :  Damageable {
	public NuckLazerController LazerController{ get; set; }
	Vector2 moveSpeed = new Vector2 (0.0f, -2.0f);
	public bool isActive = false;

	void FixedUpdate() {
		if (transform.position.y < -GameController.MaximumScreen.y ) {
			transform.localPosition = Vector2.zero;
		} else {
			transform.Translate (moveSpeed * Time.deltaTime);
		}
	}
}
