/*
 * Projectile that acts once its y is at or below StopAtY. It spawns three jittered impact
 * animations and hits every on-screen living enemy within 0.7 units for Damage / 2.5 as lightning.
 * It then shakes the screen and returns itself to the pool.
 */
using UnityEngine;

public class FallingProjectile : Projectile
{

    [Header("Prefabs")]
    public GameObject impactPrefab;

    private GameObject explosionGO;
    private EnemyExplosion explosion;

    public float StopAtY { get; set; }

    public override void Reset()
    {
        base.Reset();
        this.ExplodeOnEnemyContact = true;
    }

    /// <summary>
    /// The override does not call base.FixedUpdate, so this check is all this class runs per
    /// physics step.
    /// </summary>
    public override void FixedUpdate()
    {
        Vector3 pos = transform.position;
        if (pos.y <= StopAtY)
        {
            for (var i = 0; i < 3; i++)
            {
                // Each impact lands within ±0.2 units of the projectile on both axes.
                explosionGO = impactPrefab.Spawn(new Vector2(transform.position.x + Random.Range(-0.2f, 0.2f), transform.position.y+ Random.Range(-0.2f, 0.2f)), Quaternion.identity);
                explosion = explosionGO.GetComponent<EnemyExplosion>();
                explosionGO.GetComponent<Animator>().SetTrigger("explode");
            }

            for (int i = 0; i < GameController.Instance.AliveEnemies.Count; i++)
            {
                if (!EnemyUtils.IsEnemyOutOfScreen(GameController.Instance.AliveEnemies[i]) && Vector2.Distance(transform.position, GameController.Instance.AliveEnemies[i].transform.position) <= 0.7f)
                {
                    // For example, Damage 10 deals 4 to every enemy in range.
                    GameController.Instance.AliveEnemies[i].Hit(Damage / 2.5f, EffectType.Lightning);
                }
            }
            GameController.Instance.ScreenShake.StartShake(0.06f, 0.2f);
            gameObject.Recycle();

        }
    }
}
