/*
 * Passive item base whose subclasses receive the killed enemy's controller.
 */
using UnityEngine;

public abstract class OnEnemyKilledItem : PassiveItem {
	public abstract void OnEnemyKilled (EnemyController enemy);
}
