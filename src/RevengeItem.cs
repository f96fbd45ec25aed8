using UnityEngine;

/// <summary>
/// When the hero is hit, it fires a ring of seeking bullets at the enemies.
/// </summary>
public class RevengeItem : OnHitItem {
	[Header ("Prefabs")]
	public GameObject seekingBulletPrefab;

	public int bullets = 4;

	public override void OnHit (GameObject other) {
		HeroController.Instance.audioSource.PlayOneShot (HeroController.Instance.audioRevenge);
		for (int i = 0; i < bullets; i++) {
			GameObject bulletGO = seekingBulletPrefab.Spawn (HeroController.Instance.transform.position, Quaternion.Euler (0, 0, i * 360f / bullets));
			SeekingProjectile projectile = bulletGO.GetComponent<SeekingProjectile> ();
			projectile.Reset ();
			projectile.MoveSpeed = new Vector2 (0f, 5f);
			projectile.Damage = HeroController.Instance.Damage.Amount;
		}
	}
}
