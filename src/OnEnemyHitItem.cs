/*
 * Passive item base whose subclasses receive the hit enemy and the bullet.
 */
using UnityEngine;

public abstract class OnEnemyHitItem : PassiveItem {
	public abstract void OnEnemyHit (EnemyController enemy, GameObject bullet);

}
