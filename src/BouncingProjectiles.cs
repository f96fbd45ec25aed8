/*
 * One-shot item that fires a ring of sixteen bouncing projectiles from the hero's laser spawn
 * point, each carrying the configured damage. Prepare pools the first bullet prefab, and Clear
 * removes spawned instances of all four prefabs.
 */
using ProMouse_DLL;
using UnityEngine;

public class BouncingProjectiles : OneTimeActiveItem
{

    [Header("Prefabs")]
    public GameObject bullet1Prefab;
    public GameObject bullet2Prefab;
    public GameObject bullet3Prefab;
    public GameObject bullet4Prefab;

    public override void Prepare()
    {
        ObjectPoolExtensions.CreatePool(bullet1Prefab, 1);
    }

    public override void TriggerUltimate()
    {
        base.TriggerUltimate();
        Vector2 movement = new Vector2(0f, 5f);
        float rotation = 0;
        // Sixteen shots stepped by 22.5 degrees span the whole circle: 16 × 22.5 = 360.
        for (var i = 0; i < 16; i++)
        {
            var projectileGO = bullet1Prefab.Spawn(HeroController.Instance.HeroShoot.lazerSpawn.position, Quaternion.Euler(0, 0, rotation));
            var projectileInstance = projectileGO.GetComponent<Projectile>();
            projectileInstance.MoveSpeed = movement;
            projectileInstance.Damage = ((ActiveItemConfig)ItemConfig).Damage;

            projectileInstance.IsBouncing = true;
            // Each projectile may bounce up to three times. The counter is reset to zero because
            // Spawn may hand back a pooled instance that bounced before.
            projectileInstance.MaxBounces = 3;
            projectileInstance.CurrentBounces = 0;
            projectileInstance.IsIndestructible = false;
            rotation += 22.50f;
        }
    }

    public override void Clear()
    {
        bullet1Prefab.DestroyAll();
        bullet2Prefab.DestroyAll();
        bullet3Prefab.DestroyAll();
        bullet4Prefab.DestroyAll();
    }
}
