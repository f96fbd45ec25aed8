/*
 * Drives the hero's automatic fire. A coroutine started in Start loops forever; while the game is
 * Playing, the hero is alive, default shooting is on and fire is pressed, it plays the shot sound
 * and fires according to ShootLevel. It then waits ShootRate.Amount seconds. IncreaseShootLevel
 * maps each level to a bullet prefab, a bullet count and whether shots fan out or sit side by
 * side. HandleShootInternal turns those settings into projectiles through GetProjectile, which
 * spawns from a pool and resets each instance; volleys also eject physics shells that freeze after
 * 0.7 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Equationator;
using ProMouse_DLL;
using UnityEngine;
using Random = UnityEngine.Random;

public class HeroShoot : MonoBehaviour
{
    [Header("Shooting")]
    public Transform lazerSpawn;
    public GameObject lazerPrefab;
    public GameObject shellPrefab;
    /// <summary>
    /// Sets the starting level: Start puts ShootLevel one below this value and IncreaseShootLevel
    /// steps it up, so an inspector value of 2 starts at level 2.
    /// </summary>
    public int test_shootLevel;
    [Header("Muzzle")]
    public Animator muzzleAnim;
    public SpriteRenderer muzzleSprite;
    [Header("Bullets")]
    public GameObject defaultBulletLevel0;
    public GameObject defaultBulletLevel1;
    public GameObject defaultBulletLevel2;
    public GameObject defaultBulletLevel3;
    public GameObject defaultBulletLevel4;
    public GameObject defaultBulletLevel5;
    public GameObject defaultBulletLevel6;
    public GameObject beamGreenPrefab;
    public GameObject rocketPrefab;
    /// <summary>
    /// shootIndex and position persist across shots to alternate the launch offsets used at levels
    /// 3 and 4.
    /// </summary>
    private int shootIndex = 0;
    private float position = 0;
    public AudioSource audioSource;
    public AudioClip audioShoot;


    /// <summary>
    /// Spread shots keep this y and vary only x, so the fan's steepness depends on the ratio of
    /// DefaultLazerAngle to y.
    /// </summary>
    public Vector3 DefaultLazerMovement = new Vector3(0f, 10f);

    public bool IsBulletIndestructible { get; set; }
    public float DefaultLazerAngle { get; set; }
    public bool IsSpreadShot { get; set; }
    public float NextShoot { get; private set; }

    public BaseStat ShootRate { get; set; }
    public int BulletCount { get; set; }
    public bool IsDefaultShooting { get; set; }
    public int ShootLevel { get; set; }

    // Use this for initialization
    void Start()
    {

        // This is an x step added to the movement vector, not degrees; GetProjectile turns the
        // resulting x/y into a rotation.
        DefaultLazerAngle = 0.4f;
        muzzleAnim.SetBool("shoot", false);
        StartCoroutine(HandleShoot());
        // Setting one below and then incrementing runs the level's setup once, so prefab, count
        // and spread match the start level.
        ShootLevel = test_shootLevel-1;
        IncreaseShootLevel();
    }

    private GameObject GetProjectile(Vector3 position, Vector3 movement)
    {
        return GetProjectile(position, movement, lazerPrefab, HeroController.Instance.Damage.Amount);
    }

    private GameObject GetProjectile(Vector3 position, Vector3 movement, GameObject prefab, float damage)
    {
        var projectileGO = prefab.Spawn(position, Quaternion.identity);
        var projectileInstance = projectileGO.GetComponent<Projectile>();
        // Reset runs before any field is set, so a pooled instance drops earlier overrides and the
        // values below win over whatever Reset assigns.
        projectileInstance.Reset();
        projectileInstance.MoveSpeed = movement;
        projectileInstance.Damage = damage;
        projectileInstance.IsIndestructible = IsBulletIndestructible;
        projectileInstance.EnemyParent = null;
        projectileInstance.Type = ProjectileType.Default;

        // Only angled shots are rotated. Atan2 gives the heading in degrees and −90 turns an
        // upward sprite to face it; movement (0.4, 10) gives about 87.7°, a −2.3° tilt.
        if(movement.x != 0)
        {
            float angle = Mathf.Atan2(movement.y, movement.x) * 180 / Mathf.PI;
            projectileGO.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle - 90));
        }

        // Every shot, including straight ones, gets an extra random tilt of up to one degree
        // either way.
        projectileGO.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, projectileGO.transform.rotation.eulerAngles.z + (UnityEngine.Random.Range(-1f, 1f))));

        return projectileGO;
    }

    private IEnumerator StopShellFalling(Rigidbody2D shellRigidbody)
    {
        yield return
            new WaitForSeconds(0.7f);

        // After 0.7 seconds the shell stops being simulated and is reparented to the active tile
        // container, staying where it is.
        shellRigidbody.isKinematic = true;
        shellRigidbody.transform.SetParent(TileGenerator.Instance.GetActiveContainer());
    }

    private void HandleShootInternal(float middleOffset)
    {
        audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        muzzleAnim.SetBool("shoot", true);
        ProduceShells(BulletCount);
        // A single bullet flies straight from the spawn point; larger counts use the fan or
        // side-by-side layouts below.
        if (BulletCount == 1)
        {
            GetProjectile(lazerSpawn.position, DefaultLazerMovement);
        }
        else
        {
            // The bullet prefab's rendered width sets the spacing of side-by-side shots.
            var boundSize = lazerPrefab.GetComponent<Renderer>().bounds.size;
            float halfWidth = boundSize.x / 2;

            if (IsSpreadShot)
            {
                if (BulletCount % 2 != 0)
                {
                    // Odd fan: x starts at −floor(count/2) × step and rises one step per bullet.
                    // Three bullets at step 0.4 get −0.4, 0 and 0.4, and only the middle one is
                    // raised by middleOffset in y.
                    float angle = Mathf.Floor(BulletCount / 2f) * (-1 * DefaultLazerAngle);
                    for (int i = 0; i < BulletCount; i++)
                    {
                        if (i == Mathf.Floor(BulletCount / 2f))
                        {
                            GetProjectile(new Vector2(lazerSpawn.position.x, lazerSpawn.position.y + middleOffset),
                               new Vector3(angle, DefaultLazerMovement.y));
                        }
                        else
                        {
                            GetProjectile(lazerSpawn.position, new Vector3(angle, DefaultLazerMovement.y));
                        }
                        angle += DefaultLazerAngle;
                    }
                }
                else
                {
                    // Even fan: four bullets at step 0.4 fire x −0.8 and −0.4, then 0.8 and 0.4,
                    // with no straight shot.
                    float angle = (BulletCount / 2) * (-1 * DefaultLazerAngle);
                    for (int i = 0; i < BulletCount / 2; i++)
                    {
                        GetProjectile(lazerSpawn.position,
                            new Vector3(angle, DefaultLazerMovement.y));
                        angle += DefaultLazerAngle;
                    }

                    angle = (BulletCount / 2) * (DefaultLazerAngle);
                    for (int i = 0; i < BulletCount / 2; i++)
                    {
                        GetProjectile(lazerSpawn.position,
                            new Vector3(angle, DefaultLazerMovement.y));
                        angle -= DefaultLazerAngle;
                    }
                }
            }
            else
            {
                if (BulletCount % 2 == 0)
                {
                    // Even row: bullet i on each side sits halfWidth × (1, 3, 5…) plus 0.05 ×
                    // (0.5, 1.5…) from the center, mirrored. Two bullets with halfWidth 0.1 sit
                    // 0.125 either side.
                    var initialPositionX = 1f;
                    var initialOffset = 0.5f;
                    for (int i = 1; i <= BulletCount / 2; i++)
                    {
                        GetProjectile(new Vector3((halfWidth * initialPositionX + initialOffset * 0.05f) * -1 + lazerSpawn.position.x, lazerSpawn.position.y), DefaultLazerMovement);
                        initialPositionX += 2;
                        initialOffset++;
                    }

                    initialPositionX = 1f;
                    initialOffset = 0.5f;
                    for (int i = 1; i <= BulletCount / 2; i++)
                    {
                        GetProjectile(new Vector3((halfWidth * initialPositionX + initialOffset * 0.05f) + lazerSpawn.position.x, lazerSpawn.position.y), DefaultLazerMovement);
                        initialPositionX += 2;
                        initialOffset++;
                    }
                }
                else
                {
                    // Odd row: one centered bullet, then pairs at halfWidth × (2, 4…) plus 0.05 ×
                    // i on each side. Three bullets with halfWidth 0.1 put the outer two 0.25
                    // away.
                    GetProjectile(lazerSpawn.position, DefaultLazerMovement);

                    var initialPositionX = 2;
                    for (int i = 1; i <= Mathf.FloorToInt(BulletCount / 2f); i++)
                    {
                        GetProjectile(new Vector3((halfWidth * initialPositionX + i * 0.05f) * -1 + lazerSpawn.position.x, lazerSpawn.position.y), DefaultLazerMovement);
                        initialPositionX += 2;
                    }

                    initialPositionX = 2;
                    for (int i = 1; i <= Mathf.FloorToInt(BulletCount / 2f); i++)
                    {
                        GetProjectile(new Vector3((halfWidth * initialPositionX + i * 0.05f) + lazerSpawn.position.x, lazerSpawn.position.y), DefaultLazerMovement);
                        initialPositionX += 2;
                    }
                }
            }
        }
    }

    private IEnumerator HandleShoot() {
        float rotation = 0;
        while (true) {

            // All four conditions are checked once per wait interval, so a press that starts
            // between checks is picked up at the next one.
            if (
                GameController.Instance.CurrentGamePhase == GamePhase.Playing && 
                !HeroController.Instance.HeroHealth.IsDead &&
                IsDefaultShooting && GameController.Instance.IsFirePressed()) 
            {
                audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                audioSource.PlayOneShot(audioShoot);
                muzzleAnim.SetBool("shoot", true);

                // Level 1 fires through DoubleShot rather than HandleShootInternal, so its two
                // bullets share one sound. Levels 3 and 4 share shootIndex and rotation.
                switch(ShootLevel) {
                    case (1):
                        ProduceShells(BulletCount);
                        StartCoroutine(DoubleShot());
                        break;
                    case (3):
                        // Level 3 fires the normal fan with the middle bullet raised 0.1, plus a
                        // rocket. The rocket alternates between x offset −0.1 at 10° and +0.1 at
                        // −10° on successive shots.
                        HandleShootInternal(0.1f);
                        if(shootIndex == 0){
                            position = -0.1f;
                            rotation = 10;
                            shootIndex = 1;
                        }
                        else if(shootIndex == 1){
                            position = 0.1f;
                            rotation = -10;
                            shootIndex = 0;
                        }
                        GameObject rocketGO = rocketPrefab.Spawn(new Vector2(HeroController.Instance.transform.position.x + position, HeroController.Instance.transform.position.y), 
                            Quaternion.Euler(0,0,rotation));
                        Rocket rocket = rocketGO.GetComponent<Rocket>();
                        rocket.Target = null;
                        rocket.HasFixedTarget = true;
                        // With Target cleared, the rocket flies to a fixed point at y 3 within
                        // ±0.3 of the hero's x. Its turn value is set after Init.
                        rocket.FixedTarget = new Vector2(HeroController.Instance.transform.position.x + UnityEngine.Random.Range(-0.3f, 0.3f), 3f);
                        rocket.Damage = HeroController.Instance.Damage.Amount;
                        rocket.MissileSpeed = 4;
                        rocket.Init();
                        rocket.turn = 0.000000001f;
                        break;
                    case (4):                        
                        // Level 4 cycles the launch offset through −0.1, 0 and 0.1 and fires no
                        // fan and no shells. Its bullet prefab must carry a Rocket component, or
                        // GetComponent yields null here.
                        if(shootIndex == 0){
                            position = -0.1f;
                            shootIndex = 1;
                        }
                        else if(shootIndex == 1){
                            position = 0.0f;
                            shootIndex = 2;
                        }
                        else {
                            position = 0.1f;
                            shootIndex = 0;
                        }
                        GameObject rocketGO2 = lazerPrefab.Spawn(new Vector2(HeroController.Instance.transform.position.x + position, HeroController.Instance.transform.position.y), 
                        Quaternion.Euler(0,0,rotation));
                        Rocket rocket2 = rocketGO2.GetComponent<Rocket>();
                        rocket2.Target = null;
                        rocket2.HasFixedTarget = true;
                        rocket2.FixedTarget = new Vector2(HeroController.Instance.transform.position.x + UnityEngine.Random.Range(-0.3f, 0.3f), 3f);
                        rocket2.Damage = HeroController.Instance.Damage.Amount;
                        rocket2.MissileSpeed = 4;
                        rocket2.Init();   
                        rocket2.turn = 100f;                  
                        break;
                    default:
                        // Levels 0, 2 and any level from 5 up fire the layout from
                        // HandleShootInternal with no middle offset.
                        HandleShootInternal(0f);
                        break;
                }
            }

            // The wait happens whether or not a shot was fired, so this loop polls the fire button
            // at the shoot rate.
            yield return new WaitForSeconds(GetShootRate());
        }
    }

    private IEnumerator DoubleShot() {
        // A coin flip picks which side fires first. The second shot follows after a 0.5–1
        // millisecond wait, which a coroutine cannot resume before the next frame.
        if(Random.Range(0f, 1f) > 0.5f) {
            GetProjectile(new Vector2(lazerSpawn.transform.position.x - 0.05f, lazerSpawn.transform.position.y),
                   DefaultLazerMovement);

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.0005f, 0.001f));

            GetProjectile(new Vector2(lazerSpawn.transform.position.x + 0.05f, lazerSpawn.transform.position.y),
                   DefaultLazerMovement);
        } else {
            GetProjectile(new Vector2(lazerSpawn.transform.position.x + 0.05f, lazerSpawn.transform.position.y),
                   DefaultLazerMovement);

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.0005f, 0.001f));

            GetProjectile(new Vector2(lazerSpawn.transform.position.x - 0.05f, lazerSpawn.transform.position.y),
                   DefaultLazerMovement);
        }
    }

    /// <summary>
    /// Fires count projectiles, one per frame, each with a random x drift within ±inaccuracy.
    /// </summary>
    private IEnumerator BurstShoot(int count, float inaccuracy)
    {
        // Yielding the inner enumerator runs the whole burst before this coroutine ends.
        yield return BurstShoot(count, inaccuracy, lazerPrefab, HeroController.Instance.Damage.Amount,
            DefaultLazerMovement.y);
    }

    private IEnumerator BurstShoot(int count, float inaccuracy, GameObject prefab, float damage,
        float movement)
    {
        for (int i = 0; i < count; i++)
        {
            // Because x is random, GetProjectile also rotates each burst shot to match its
            // heading.
            GetProjectile(lazerSpawn.position,
                new Vector2(Random.Range(-inaccuracy, inaccuracy), movement), prefab, damage);
            yield return null;
        }
    }

    /// <summary>
    /// Every level returns ShootRate.Amount, so the rate changes only through the stat itself.
    /// </summary>
    private float GetShootRate() {
        switch (ShootLevel)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                return ShootRate.Amount;
            default:
                return ShootRate.Amount;
        }
    }

    private void ProduceShells(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var shell = shellPrefab.Spawn(lazerSpawn.position, Quaternion.identity);
            shell.transform.SetParent(null);
            // The Tiles sorting layer draws shells with the floor tiles. Launch velocity is always
            // rightward (0.5–1) and upward (3.2–3.5), with up to ±1000 degrees per second of spin.
            shell.GetComponent<Renderer>().sortingLayerName = "Tiles";
            Rigidbody2D shellRigidbody = shell.GetComponent<Rigidbody2D>();
            shellRigidbody.isKinematic = false;
            var velocity = new Vector2(Random.Range(0.5f, 1f), UnityEngine.Random.Range(3.2f, 3.5f));
            shellRigidbody.velocity = velocity;
            shellRigidbody.angularVelocity = UnityEngine.Random.Range(-1000f, 1000f);
            StartCoroutine(StopShellFalling(shellRigidbody));
        }
    }

    public void IncreaseShootLevel() {
        ShootLevel++;
        Debug.Log("heroShootLevel is now: " + ShootLevel);
        // Resetting to the level 0 prefab first means any level outside 0–6 keeps that bullet with
        // a five-bullet fan.
        lazerPrefab = defaultBulletLevel0;
        switch (ShootLevel)
        {
            case 0:
                lazerPrefab = defaultBulletLevel0;
                IsSpreadShot = false;
                BulletCount = 1;
                break;
            case 1:
                lazerPrefab = defaultBulletLevel1;
                IsSpreadShot = false;
                BulletCount = 2;
                break;

            case 2:
                IsSpreadShot = true;
                BulletCount = 3;
                lazerPrefab = defaultBulletLevel2;
                break;
            // Same bullets as level 2; the difference is the rocket that HandleShoot adds at this
            // level.
            case 3:
                IsSpreadShot = true;
                BulletCount = 3;
                lazerPrefab = defaultBulletLevel2;
                break;
            case 4:
                IsSpreadShot = true;
                BulletCount = 7;
                lazerPrefab = defaultBulletLevel4;
                break;
            case 5:
                IsSpreadShot = true;
                BulletCount = 9;
                lazerPrefab = defaultBulletLevel5;
                break;

            case 6:
                IsSpreadShot = true;
                BulletCount = 11;
                lazerPrefab = defaultBulletLevel6;
                break;
            default:
                IsSpreadShot = true;
                BulletCount = 5;
                break;
        }
    }
}
