using UnityEngine;

/// <summary>
/// A killed enemy bursts into a shooter that scatters bullets around its corpse.
/// </summary>
public class ShrapnelItem : OnEnemyKilledItem {
	[Header ("Prefabs")]
	public GameObject shooterPrefab;

	public override void OnEnemyKilled (EnemyController enemy) {
		GameObject shooterGO = shooterPrefab.Spawn (enemy.transform.position, Quaternion.identity);
		ShootingProjectile shooter = shooterGO.GetComponent<ShootingProjectile> ();
		shooter.Reset ();
		shooter.Bullets = 6;
		shooter.ShootCount = 1;
		shooter.ShootEvery = 0.1f;
		shooter.BulletsDamage = HeroController.Instance.Damage.Amount / 2f;
		shooter.StartShooting ();
	}
}
