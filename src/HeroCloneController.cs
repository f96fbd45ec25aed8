/*
 * Drives a clone that trails the hero, mirrors its sprite and fires while the fire input is held.
 * Init caches HeroController.Instance, which Update and FixedUpdate read, and starts HandleShoot.
 * FixedUpdate steers the clone to a slot beside the hero chosen by CloneIndex. HandleShoot loops
 * forever: when fire is pressed it ejects casings and spawns projectiles through GetProjectile in
 * a single, spread or parallel pattern, then waits ShootRate seconds.
 */
using System.Collections;
using UnityEngine;

public class HeroCloneController : MonoBehaviour {
    public int CloneIndex { get; set; }

    public float NextShoot { get; private set; }

    [Header("Links")]
    public SpriteRenderer spriteRenderer;

    public Transform lazerSpawn;

    private HeroController heroController;

    public void Init() {
        heroController = HeroController.Instance;
        // The coroutine belongs to this component, so it ends when the GameObject is deactivated
        // or destroyed.
        StartCoroutine(HandleShoot());
    }

    private void FixedUpdate() {
        HandleMovement();
    }


    private void Update() {
        // Copying scale and sprite every frame keeps the clone's facing and animation frame in
        // step with the hero.
        spriteRenderer.transform.localScale = heroController.spriteRenderer.transform.localScale;
        spriteRenderer.sprite = heroController.spriteRenderer.sprite;
    }

    private void HandleMovement() {
        var positionModifier = 1f;
        var spacing = 0.1f;
        // Odd indices sit left of the hero and even ones right, so clones pair up: 1 and 2 first,
        // then 3 and 4.
        if (CloneIndex % 2 == 1) positionModifier *= -1f;

        var spacingModifier = spacing * Mathf.CeilToInt(CloneIndex / 2f);

        var stackModifier = 1f;
        // The first pair gets no extra half-width. For index 3, spacing is 0.1 × ceil(1.5) = 0.2
        // and stackOffset is cloneWidth/2 × (2 + 1), so offsetX = −(heroWidth/2 + 0.2 + 1.5 ×
        // cloneWidth).
        if (CloneIndex == 1 || CloneIndex == 2) stackModifier = 0;

        var stackOffset = spriteRenderer.bounds.size.x / 2f * (Mathf.CeilToInt(CloneIndex / 2f) + stackModifier);
        var offsetX = heroController.spriteRenderer.bounds.size.x / 2f + spacingModifier + stackOffset;

        offsetX *= positionModifier;

        // MoveTowards limits each step to MoveSpeed × deltaTime, so the clone glides to its slot
        // 0.2 below the hero instead of snapping.
        transform.position = Vector3.MoveTowards(transform.position,
            new Vector3(heroController.gameObject.transform.position.x + offsetX,
                heroController.gameObject.transform.position.y - 0.2f),
            heroController.MoveSpeed.Amount * Time.deltaTime);
    }

    private GameObject GetProjectile(Vector3 position, Vector3 movement) {
        var lazer = heroController.HeroShoot.lazerPrefab.Spawn(position, Quaternion.identity);
        var projectile = lazer.GetComponent<Projectile>();
        projectile.Reset();

        projectile.MoveSpeed = movement;
        projectile.Damage = heroController.Damage.Amount;
        projectile.IsIndestructible = heroController.HeroShoot.IsBulletIndestructible;
        projectile.Type = ProjectileType.Default;

        // Straight shots keep the prefab rotation, and others turn to face along movement. Atan2
        // measures from +x, and subtracting 90 measures from +y, so movement (1, 1) gives a z
        // rotation of −45.
        if (movement.x != 0) {
            var angle = Mathf.Atan2(movement.y, movement.x) * Mathf.Rad2Deg;
            lazer.transform.rotation = Quaternion.Euler(new Vector3(0, 0, (angle - 90)));
        }

        return lazer;
    }


    /// <summary>
    /// After 0.7 s the casing stops simulating physics and is parented to the active tile
    /// container, so it then follows that container's transform.
    /// </summary>
    private IEnumerator StopShellFalling(Rigidbody2D shellRigidbody) {
        yield return new WaitForSeconds(0.7f);
        shellRigidbody.isKinematic = true;
        shellRigidbody.transform.SetParent(TileGenerator.Instance.GetActiveContainer());
    }

    //Fire shoot 
    private IEnumerator HandleShoot() {
        while (true) {
            if (GameController.Instance.IsFirePressed()) {
                // One casing is ejected per bullet, each with random rightward and upward velocity
                // and spin.
                for (var i = 0; i < heroController.HeroShoot.BulletCount; i++) {
                    var newShell = heroController.HeroShoot.shellPrefab.Spawn(lazerSpawn.position, Quaternion.identity);
                    newShell.GetComponent<Rigidbody2D>().isKinematic = false;

                    var velocity = new Vector2(Random.Range(0.5f, 1f), Random.Range(3.2f, 3.5f));
                    var shellRigidbody = newShell.GetComponent<Rigidbody2D>();

                    shellRigidbody.velocity = velocity;
                    shellRigidbody.angularVelocity = Random.Range(-1000f, 1000f);
                    StartCoroutine(StopShellFalling(shellRigidbody));
                }

                if (heroController.HeroShoot.BulletCount == 1) {
                    GetProjectile(lazerSpawn.position, heroController.HeroShoot.DefaultLazerMovement);
                } else {
                    // halfWidth, taken from the prefab's renderer bounds, sets the sideways gaps
                    // in the parallel patterns.
                    var lazerWidth = heroController.HeroShoot.lazerPrefab.GetComponent<Renderer>().bounds.size.x;

                    var halfWidth = lazerWidth / 2f;

                    if (heroController.HeroShoot.IsSpreadShot) {
                        if (heroController.HeroShoot.BulletCount % 2 != 0) //odd number
                        {
                            // Spread shots change only the x of movement, adding DefaultLazerAngle
                            // as a step. With 5 bullets and step a, x runs −2a, −a, 0, a, 2a while
                            // y stays fixed.
                            var startAngle = Mathf.Floor(heroController.HeroShoot.BulletCount / 2f) *
                                             (-1f * heroController.HeroShoot.DefaultLazerAngle);
                            for (var i = 0; i < heroController.HeroShoot.BulletCount; i++) {
                                GetProjectile(lazerSpawn.position,
                                    new Vector3(startAngle, heroController.HeroShoot.DefaultLazerMovement.y));
                                startAngle += heroController.HeroShoot.DefaultLazerAngle;
                            }
                        } else {
                            // Integer division halves the count: with 4 bullets the first loop
                            // gives −2a and −a and the second 2a and a, so even counts leave no
                            // centre shot.
                            var startAngle = heroController.HeroShoot.BulletCount / 2 *
                                             (-1f * heroController.HeroShoot.DefaultLazerAngle);
                            for (var i = 0; i < heroController.HeroShoot.BulletCount / 2; i++) {
                                GetProjectile(lazerSpawn.position,
                                    new Vector3(startAngle, heroController.HeroShoot.DefaultLazerMovement.y));
                                startAngle += heroController.HeroShoot.DefaultLazerAngle;
                            }

                            startAngle = heroController.HeroShoot.BulletCount / 2 * heroController.HeroShoot.DefaultLazerAngle;
                            for (var i = 0; i < heroController.HeroShoot.BulletCount / 2; i++) {
                                GetProjectile(lazerSpawn.position,
                                    new Vector3(startAngle, heroController.HeroShoot.DefaultLazerMovement.y));
                                startAngle -= heroController.HeroShoot.DefaultLazerAngle;
                            }
                        }
                    } else {
                        // Shots flank the spawn point in mirrored pairs. With 4 bullets the x
                        // offsets are ±(h + 0.025) and ±(3h + 0.075) for halfWidth h, which leaves
                        // 0.05 between neighbouring lasers and between the inner pair.
                        if (heroController.HeroShoot.BulletCount % 2 == 0) {
                            var multiplier = 1f;
                            var multiplierSpacing = 0.5f;
                            for (var i = 1; i <= heroController.HeroShoot.BulletCount / 2; i++) {
                                GetProjectile(new Vector3(
                                        (halfWidth * multiplier + multiplierSpacing * 0.05f) * -1f + lazerSpawn.position.x,
                                        lazerSpawn.position.y),
                                    heroController.HeroShoot.DefaultLazerMovement);
                                multiplier += 2f;
                                multiplierSpacing++;
                            }

                            multiplier = 1f;
                            multiplierSpacing = 0.5f;

                            for (var i = 1; i <= heroController.HeroShoot.BulletCount / 2; i++) {
                                GetProjectile(new Vector3(
                                        halfWidth * multiplier + multiplierSpacing * 0.05f +
                                        lazerSpawn.position.x,
                                        lazerSpawn.position.y),
                                    heroController.HeroShoot.DefaultLazerMovement);
                                multiplier += 2f;
                                multiplierSpacing++;
                            }
                        } else {
                            // Odd counts keep a centre shot; with 3 bullets the others sit at ±(2h
                            // + 0.05), again 0.05 clear of their neighbour.
                            GetProjectile(lazerSpawn.position, heroController.HeroShoot.DefaultLazerMovement);

                            var multiplier = 2;

                            for (var i = 1; i <= Mathf.FloorToInt(heroController.HeroShoot.BulletCount / 2f); i++) {
                                GetProjectile(new Vector3((halfWidth * multiplier + i * 0.05f) * -1 + lazerSpawn.position.x,
                                        lazerSpawn.position.y),
                                    heroController.HeroShoot.DefaultLazerMovement);
                                multiplier += 2;
                            }

                            multiplier = 2;

                            for (var i = 1; i <= Mathf.FloorToInt(heroController.HeroShoot.BulletCount / 2f); i++) {
                                GetProjectile(
                                    new Vector3(halfWidth * multiplier + i * 0.05f + lazerSpawn.position.x,
                                        lazerSpawn.position.y),
                                    heroController.HeroShoot.DefaultLazerMovement);
                                multiplier += 2;
                            }
                        }
                    }
                }
            }

            // ShootRate.Amount is read on every pass, including passes where fire was not pressed,
            // so a changed rate takes effect on the next wait.
            yield return new WaitForSeconds(HeroController.Instance.HeroShoot.ShootRate.Amount);
        }
    }
}
