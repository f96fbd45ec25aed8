using UnityEngine;

/// <summary>
/// A hit on an enemy may set off a bolt that jumps on to the next enemies.
/// </summary>
public class ChainLightningItem : OnEnemyHitItem {
	[Header ("Prefabs")]
	public GameObject chainBulletPrefab;

	public float chance = 0.2f;
	public int chainLength = 3;

	public override void OnEnemyHit (EnemyController enemy, GameObject bullet) {
		if (Random.value > chance) {
			return;
		}
		GameObject boltGO = chainBulletPrefab.Spawn (enemy.transform.position, Quaternion.identity);
		ChainSeekingProjectile bolt = boltGO.GetComponent<ChainSeekingProjectile> ();
		bolt.Reset ();
		bolt.ChainLength = chainLength;
		bolt.MoveSpeed = new Vector2 (0f, 6f);
		bolt.Damage = HeroController.Instance.Damage.Amount;
		bolt.ProjectileEffect = EffectType.Lightning;
	}
}
