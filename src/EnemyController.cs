/*
 * Runs one pooled enemy: its waypoint route, BulletML shooting, a laser beam, timed missiles, the
 * boss-introduction sequence, hit and death handling with item drops, and the two-phase Nuck
 * fight. initialize or Reset loads state from enemyConfig. Update then works as a per-frame state
 * machine: each finished step advances movementCounter, setMoveTo picks the next destination, and
 * either straight-line travel or a timed stand follows, with stands ending through a named Invoke.
 * Trigger contacts feed Hit, which scales damage before passing it to the Healthable base; the Die
 * override handles corpses, explosions, drops and GameController bookkeeping. Pending Invokes are
 * cancelled in DestroyMeAndMyChildren before the object goes back to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pixelnest.BulletML;

public class EnemyController : Healthable
{

    /// <summary>
    /// When set, SetSorting drives the five drone part renderers instead of spriteRenderer, and
    /// Reset puts the drone on the Projectiles layer.
    /// </summary>
    [HeaderAttribute("Config")]
    public bool isBigDrone;
    [HeaderAttribute("Visual")]
    public Animator enemyAnim;
    /// <summary>
    /// If left unassigned, Awake fills this with the first SpriteRenderer found on the object or
    /// its children.
    /// </summary>
    public SpriteRenderer spriteRenderer = null;
    public GameObject shadowGO;

    public GameObject impactEffect;
    public GameObject lazerPrefab;
    public GameObject defaultExplosionEffect;
	public GameObject lightningExplosion;
	public GameObject criticalHitText;
	public SpriteRenderer colourAbleSpriteRenderer;
	public bool instantExplosion;
    public bool defaultDeathAnimation;

    public EnemyAnimator EnemyAnimator { get; private set; }

    [HeaderAttribute("Lazer")]
    public Animator lazerStartAnimator;
    public Transform lazerSpawn;

    public LineRenderer lazerRenderer;
    public Color lazerColor;

    public LineRenderer lazerLightRenderer;
    public Color lazerLightColor;

    public LineRenderer lazerGlowRenderer;
    public Color lazerGlowColor;

    public SpriteRenderer lazerStartEnergy;
    public SpriteRenderer lazerStartOuter;
    public SpriteRenderer lazerStartInner;

    [HeaderAttribute("BigDrone")]
    public SpriteRenderer design;
    public SpriteRenderer highlights;
    public SpriteRenderer body;
    public SpriteRenderer rotor;
    public SpriteRenderer redLight;
    public GameObject enemyRocketPrefab;

    /// <summary>
    /// BulletML emitter on the same object. It stays disabled until StartShooting turns it on, and
    /// Die turns it off again.
    /// </summary>
    private BulletSourceScript SourceScript
    {
        get; set;
    }
    private BoxCollider2D ColliderSelf
    {
        get; set;
    }
    public string imagePrefix;
    public MinionSpriteChanger minionSpriteChanger;

    [HeaderAttribute("Nuck")]
    public NuckLazerController nuckLazerController;
    public float NextDamagePerSecondByItem
    {
        get; set;
    }
	/// <summary>
	/// Time.time of the last collision damage, used by CollidedWithHero to limit how often hero
	/// contact deals damage.
	/// </summary>
	private float LastHeroCollisionDamage{ get; set; }
    public GameObject fireBallPrefab;
    public Transform fireBallSpawn;

    public GameObject speechBubbleContainer;
    public Text speechBubbleTxt;

    public bool IsBoss
    {
        get; private set;
    }

    public bool IsChuckFight
    {
        get; private set;
    }

    public EnemyConfig enemyConfig;

    /// <summary>
    /// Current target of straight-line movement. A stand step (standTime &gt; 0) leaves it
    /// unchanged, so it keeps the previous target.
    /// </summary>
    private Vector3 moveToPosition;
    private bool moveToSet = false;
    /// <summary>
    /// Index into enemyConfig.movementDestinations. Update increments it before calling setMoveTo,
    /// so a counter of 0 after Reset makes the first step use index 1.
    /// </summary>
    private int movementCounter = 1;
    private float speed;
    /// <summary>
    /// Seconds to wait at the current destination. Zero means a travel step; above zero means a
    /// stand step that is ended by a delayed addMovementCounterAfterTime call.
    /// </summary>
    private float standTime = 0;
    private bool IsMovingRight;

    private Vector2 lazerStart;
    private Vector2 lazerEnd = new Vector2(0, 0);
    private Vector2 impactOffset = new Vector2(0, 0);
    /// <summary>
    /// Not read in this class. Beam damage per tick is the fixed 0.5 in handleLazerDamage.
    /// </summary>
    private float lazerDmgPerSecond = 0.5f;
    /// <summary>
    /// Countdown to the next beam damage tick. The first tick comes after 1 second of
    /// handlingLazer, and later ticks come every 0.25 seconds. At 0.5 damage per tick that is 2
    /// damage per second to the hero.
    /// </summary>
    private float lazerHitRate = 1.0f;

    /// <summary>
    /// Countdown in seconds to the next missile, refilled from missileEverySecond each time a
    /// missile is launched. A value of -1 means missiles are off.
    /// </summary>
    private float missileLaunchTime = -1;
    /// <summary>
    /// Seconds Update waits before doing anything for a non-intro enemy. Loaded from config only
    /// when the config value is positive.
    /// </summary>
    private float delayStart = -1;
    private float delayRestart = -1;

    /// <summary>
    /// True from handleLazer until the stand ends or the enemy dies. Only while it is true does
    /// lazerHitRate count down.
    /// </summary>
    private bool handlingLazer = false;
    private RaycastHit2D[] hits;
    private Vector2 lazerHeading;
    private float lazerDistance;
    private Vector2 lazerDirection;
    /// <summary>
    /// Gates StartShooting. Update clears it after the single shot at a stand, and
    /// addMovementCounterAfterTime sets it again.
    /// </summary>
    private bool shootingSwitch = true;

    private Vector3[] curvePath;
    private bool isMoving = false;
    private Color cachedLazerColor;

    /// <summary>
    /// Set once the start animator reaches its "shoot" state. Damage ticks need it, so the beam
    /// only hurts after its wind-up.
    /// </summary>
    private bool lazerSpawned = false;

    /// <summary>
    /// When true, the enemy skips the combat loop and only plays the intro driven by
    /// GameController's taunt-scene phases.
    /// </summary>
    public bool bossIntroduction = false;
    /// <summary>
    /// One-shot latches so each intro phase schedules its animation and Invoke only once, although
    /// Update sees that phase on every frame.
    /// </summary>
    private bool tauntSceneTriggered;
    private bool startWaveAfterIntroTriggered;
    public AudioSource audioSource;
    public AudioClip audioEnemyHit;
    public AudioClip audioLazerSound;
    public AudioClip audioItemDrop;

    /// <summary>
    /// Effect of the most recent hit. Explode uses it to choose between the default and lightning
    /// explosion.
    /// </summary>
    private EffectType lastHitEffect;
    /// <summary>
    /// Set by OnTriggerEnter2D for default-type projectiles and read by the next Hit to skip the
    /// boss damage doubling. Hit clears it on every call.
    /// </summary>
    private bool isDefaultProjectileHit = false;
    private void Awake()
    {
        // EnemyAnimator wraps the Animator. It is built here so that initialize and Reset, which
        // both call SetWalk on it, always find it ready.
        EnemyAnimator = new EnemyAnimator(enemyAnim);
        EnemyAnimator.SetWalk();
        minionSpriteChanger = gameObject.GetComponentInChildren<MinionSpriteChanger>();
        SourceScript = GetComponent<BulletSourceScript>();
        this.ColliderSelf = GetComponent<BoxCollider2D>();
		if (this.spriteRenderer == null) {
			this.spriteRenderer = gameObject.GetComponentInChildren<SpriteRenderer>();
		}
    }

    /// <summary>
    /// Call this after spawning from the pool. The health value goes to the base Init, and
    /// imagePrefix is passed to the sprite changer along with config flags.
    /// </summary>
    public void initialize(float health, string imagePrefix, bool IsBoss, bool bossIntroduction)
    {
        this.bossIntroduction = bossIntroduction;
        this.IsBoss = IsBoss;

        // The Nuck boss is recognised only by the config asset's name. This switches on the
        // two-phase logic in Die and the Chuck animation branches.
        if (enemyConfig.name == "Nuck")
        {
            IsChuckFight = true;
            EnemyAnimator.isChuckFight = true;
        }
        // The emitter starts disabled, so no pattern fires before the scheduled StartShooting or,
        // for shootsAtPosition enemies, before a waypoint that calls for a shot.
        SourceScript.enabled = false;
        shootingSwitch = true;
        Init(health);

        if (minionSpriteChanger != null)
        {
            minionSpriteChanger.initialize(imagePrefix, IsBoss, enemyConfig.useColour, enemyConfig.introImageIndex);
        }

        // Timed shooting is set up only for enemies that do not shoot at positions. Position
        // shooters fire from Update when they reach a marked waypoint. Intro enemies get no
        // schedule here.
        if (enemyConfig.shootPattern != null && !enemyConfig.shootsAtPosition && !this.bossIntroduction && !IsDead)
        {
            Invoke("StartShooting", enemyConfig.shootDelay);
        }

        if (enemyConfig.hasLazer)
        {
            lazerRenderer.sortingLayerName = "Projectiles";
            lazerGlowRenderer.sortingLayerName = "Projectiles";
            lazerLightRenderer.sortingLayerName = "Projectiles";
        }
        IsDead = false;
        isMoving = false;

        // The missile countdown starts at one full interval, so the first missile comes
        // missileEverySecond seconds after initialisation and not at once.
        if (enemyConfig.missileEverySecond > 0)
        {
            missileLaunchTime = enemyConfig.missileEverySecond;
        }

        if (enemyConfig.delayStart > 0)
        {
            delayStart = enemyConfig.delayStart;
        }

        // Z is reset to 0, which puts the sprite back in the 2D plane.
        spriteRenderer.transform.position = new Vector3(spriteRenderer.transform.position.x, spriteRenderer.transform.position.y, 0);

        EnemyAnimator.SetWalk();
        
        minionSpriteChanger = gameObject.GetComponentInChildren<MinionSpriteChanger>();
        if (shadowGO)
        {
            shadowGO.SetActive(true);
        }


        SetSorting("Characters", 0);
    }

    public void Reset(bool isBoss)
    {
        // Moves the enemy to waypoint 0 and sets the counter to 0, so the next step that Update
        // takes goes to waypoint 1.
        gameObject.transform.position = new Vector2(enemyConfig.movementDestinations[0].x, enemyConfig.movementDestinations[0].y);
        movementCounter = 0;
        this.CurrentHealth = enemyConfig.health;
        this.ColliderSelf.enabled = true;
        EnemyAnimator.SetWalk();
        if (minionSpriteChanger != null && minionSpriteChanger.walk.Length > 0)
        {
            minionSpriteChanger.setWalkAnimation();
        }
        IsDead = false;
        if (shadowGO)
        {
            shadowGO.SetActive(true);
        }
        moveToSet = false;
        // Detaches from any parent, such as the scrolling background a corpse was attached to in
        // Die.
        transform.SetParent(null);

        if (healthBar != null)
        {
            // Show healthbar
            healthBar.transform.parent.gameObject.SetActive(true);
        }
        // Intro enemies play their attack pose, except Nuck, and lose their collider so the hero
        // cannot damage them during the cutscene.
        if (bossIntroduction)
        {
            if (!IsChuckFight)
            {
                minionSpriteChanger.setAttackAnimation();
            }
            gameObject.GetComponent<Collider2D>().enabled = false;
        }

        // Clears the intro latches so a reused intro enemy can go through the taunt scene again.
        tauntSceneTriggered = false;
        startWaveAfterIntroTriggered = false;
        if (isBigDrone)
        {
            SetSorting("Projectiles", 0);
        }
        else {
            SetSorting("Characters", 0);
        }

        this.IsBoss = isBoss;
    }

    /// <summary>
    /// For big drones the sortOrder argument is ignored. The parts get fixed orders: design 3,
    /// highlights 2, body 1, rotor and redLight 0, so the design is drawn on top. design has no
    /// null check, but the other parts may be missing.
    /// </summary>
    public void SetSorting(string layerName, int sortOrder){
        if (isBigDrone)
        {
            design.sortingLayerName = layerName;
            design.sortingOrder = 3;
            if (highlights)
            {
                highlights.sortingLayerName = layerName;
                highlights.sortingOrder = 2;
            }
            if (body)
            {
                body.sortingLayerName = layerName;
                body.sortingOrder = 1;
            }
            if (rotor)
            {
                rotor.sortingLayerName = layerName;
                rotor.sortingOrder = 0;
            }
            if (redLight)
            {
                redLight.sortingLayerName = layerName;
                redLight.sortingOrder = 0;
            }
        }
        else {
            spriteRenderer.sortingLayerName = layerName;
            spriteRenderer.sortingOrder = sortOrder;
        }
    }

    private void onStart()
    {
        
    }

    /// <summary>
    /// Runs from Invoke by name or from Update. Each guard can block it: a cleared shootingSwitch,
    /// an intro in progress, or death.
    /// </summary>
    private void StartShooting()
    {
        if (shootingSwitch && !bossIntroduction && !IsDead)
        {
            if (!SourceScript.enabled)
            {
                SourceScript.enabled = true;
            }
            SourceScript.StartShooting();
        }
    }

    /// <summary>
    /// Picks the next waypoint. The counter wraps once it goes past availableMovements(), jumping
    /// to restartAtIndex when that is above 0, otherwise to 0.
    /// </summary>
    private void setMoveTo()
    {
        if (movementCounter > enemyConfig.availableMovements())
        {
            movementCounter = 0;
            if (enemyConfig.restartAtIndex > 0)
            {
                movementCounter = enemyConfig.restartAtIndex;
            }
        }
        // standTime is read first because it decides whether this entry is a destination or a
        // pause. A pause leaves moveToPosition and speed unchanged.
        standTime = enemyConfig.movementDestinations[movementCounter].standTime;
        if (standTime == 0)
        {
            this.moveToPosition.x = enemyConfig.movementDestinations[movementCounter].x;
            this.moveToPosition.y = enemyConfig.movementDestinations[movementCounter].y;
            this.moveToPosition.z = 0;
            // With respawnAtStart, reaching index 0 teleports the enemy, so the route starts over
            // without a visible walk back.
            if (movementCounter == 0 && enemyConfig.respawnAtStart)
            {
                transform.position = moveToPosition;
            }
            // Speed gets 0.2 more per difficulty level above 1. For example, a config speed of 1.5
            // at difficulty 3 gives 1.5 + 2 × 0.2 = 1.9. Index 0 and entries with speed 0 keep the
            // previous speed.
            if (movementCounter > 0 && enemyConfig.movementDestinations[movementCounter].speed > 0)
            {
                speed = enemyConfig.movementDestinations[movementCounter].speed + ((GameController.Instance.difficulty - 1) * 0.2f);
            }
        }
        // Compares the target's side with IsMovingRight and calls FlipEnemyMovement when they
        // disagree, keeping the sprite's x scale and the flag in step.
        if (transform.position.x < moveToPosition.x && IsMovingRight)
        {
            FlipEnemyMovement();
        }
        else if (transform.position.x > moveToPosition.x && !IsMovingRight)
        {
            FlipEnemyMovement();
        }
        moveToSet = true;
    }

    /// <summary>
    /// Casts one ray along the beam and collects every collider it crosses. An ActiveShield
    /// anywhere on the ray takes the 0.5 hit and blocks all hero damage for this tick. It does not
    /// matter whether the shield lies in front of or behind the hero, because shields are checked
    /// in a separate first pass.
    /// </summary>
    private void handleLazerDamage()
    {
        hits = Physics2D.RaycastAll(lazerStart, lazerDirection, lazerDistance);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider != null)
            {
                if (hits[i].collider.CompareTag("ActiveShield"))
                {
                    hits[i].collider.gameObject.GetComponent<ActiveShield>().Hit(0.5f);
                    return;
                }
            }
        }
        // With no shield on the ray, each Player-tagged collider found deals 0.5 to the hero.
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider != null)
            {
                if (hits[i].collider.CompareTag("Player"))
                {
                    HeroController.Instance.HeroHealth.Hit(0.5f);
                }
            }
        }
    }

    private void LaunchMissile()
    {
        // Builds a rotation that looks from the hero towards the enemy, using Vector3.forward as
        // the up axis. Only the z and w components are kept so the missile turns in the 2D plane.
        Quaternion rotation = Quaternion.LookRotation(transform.position - HeroController.Instance.transform.position, Vector3.forward);
        rotation.x = 0;
        rotation.y = 0;
        // Missiles come from the object pool, so Init, colour and speed are set again on every
        // launch instead of relying on the prefab's values.
        GameObject missile = ObjectPoolExtensions.Spawn(enemyRocketPrefab, transform.position, rotation);
        EnemyRocket er = missile.GetComponent<EnemyRocket>();
        er.Init(enemyConfig.missileHealth);
        er.spriteRenderer.color = Commons.getColour("red");
        er.MissileSpeed = 1;
    }

    /// <summary>
    /// Runs from Invoke in the intro. It hides the hero's speech bubble before GameController
    /// starts the taunt scene.
    /// </summary>
    private void StartTauntSceneInGameController(){
        HeroController.Instance.HideSpeechBubble();
        GameController.Instance.StartTauntScene();
    }

    /// <summary>
    /// Runs from Invoke at the end of the intro. The intro enemy hands over to the real wave and
    /// returns itself to the pool.
    /// </summary>
    private void StartWaveAfterBossIntroduction(){
        GameController.Instance.StartWaveAfterBossIntroduction();
        DestroyMeAndMyChildren();
    }

    void Update()
    {
        // Intro enemies never take part in combat. GameController's phase changes drive them.
        if (bossIntroduction)
        {
            if (GameController.Instance.CurrentGamePhase == GamePhase.PreTauntScene)
            {
                if (!tauntSceneTriggered)
                {
                    tauntSceneTriggered = true;
                    if (!IsChuckFight)
                    {
                        minionSpriteChanger.setBossIntroAnimation();
                    }
                    else { EnemyAnimator.setIntro(); }

                    // Both branches give 3 seconds, so the level number does not change the delay
                    // here.
                    float delayTauntScene = 3.0f;
                    if(GameController.Instance.currentLevelNumber > 1) 
                        delayTauntScene = 3.0f;
                    Invoke("StartTauntSceneInGameController", delayTauntScene);

                    // The z value does not matter. Vector2.MoveTowards below converts the target
                    // to 2D, so the enemy moves to (0, 3).
                    moveToPosition = new Vector3(0, 3, Time.deltaTime * 2);
                }
            }
            if (GameController.Instance.CurrentGamePhase == GamePhase.PostTauntScene)
            {
                // Runs every frame during PostTauntScene, moving the enemy towards (0, 3) at 2
                // units per second until the wave handover recycles it.
                transform.position = Vector2.MoveTowards(transform.position, moveToPosition, Time.deltaTime * 2);
                if (!startWaveAfterIntroTriggered)
                {
                    startWaveAfterIntroTriggered = true;
                    if (!IsChuckFight)
                    {
                        minionSpriteChanger.setWalkAnimation();
                    }
                    else {
                        EnemyAnimator.SetWalk();
                    }
                    Invoke("StartWaveAfterBossIntroduction", 1.5f);
                }
            }
        }
        else
        {
            // Enemies freeze completely during the final boss outro.
            if (GameController.Instance.CurrentGamePhase == GamePhase.FinalBossOutro) return;

            // Holds the enemy inactive until the start delay has run out. Missiles, the beam and
            // movement all wait.
            if (delayStart > 0)
            {
                delayStart -= Time.deltaTime;
                return;
            }
            if (CurrentHealth > 0)
            {
                if (enemyConfig.missileEverySecond > 0)
                {
                    // Counts down in real seconds. For example, with missileEverySecond = 2 a
                    // missile launches on the first frame after 2 seconds, and the timer refills
                    // to 2.
                    missileLaunchTime -= Time.deltaTime;
                    if (missileLaunchTime < 0)
                    {
                        LaunchMissile();
                        missileLaunchTime = enemyConfig.missileEverySecond;
                    }
                }

                if (handlingLazer)
                {
                    lazerHitRate -= Time.deltaTime;
                }

                if (lazerRenderer && lazerRenderer.enabled)
                {
                    // The beam flickers only while the start animator is in its "shoot" state.
                    // Before that, handleLazer's zero glow and light widths keep it looking like a
                    // thin line.
                    if (lazerStartAnimator.GetCurrentAnimatorStateInfo(0).IsName("shoot"))
                    {
                        lazerSpawned = true;

                        float lazerWidthStart = UnityEngine.Random.Range(0.01f, 0.02f);
                        this.lazerRenderer.SetWidth(lazerWidthStart, lazerWidthStart);
                        this.lazerRenderer.SetColors(lazerColor, lazerColor);

                        float lazerGlowDiff = UnityEngine.Random.Range(0.1f, 0.12f);
                        this.lazerGlowRenderer.SetWidth(lazerGlowDiff, lazerGlowDiff);
                        // The glow and light alpha change by up to ±0.015 each frame on top of the
                        // configured colour. cachedLazerColor is only a scratch value reused for
                        // both.
                        cachedLazerColor = new Color(lazerGlowColor.r, lazerGlowColor.g, lazerGlowColor.b, lazerGlowColor.a + UnityEngine.Random.Range(-0.015f, 0.015f));
                        this.lazerGlowRenderer.SetColors(cachedLazerColor, cachedLazerColor);

                        this.lazerLightRenderer.SetWidth(1.5f, 1.5f);
                        cachedLazerColor = new Color(lazerLightColor.r, lazerLightColor.g, lazerLightColor.b, lazerLightColor.a + UnityEngine.Random.Range(-0.015f, 0.015f));
                        this.lazerLightRenderer.SetColors(cachedLazerColor, cachedLazerColor);
                    }
                }
                // A tick needs both the countdown to have run out and the beam to have spawned.
                // The rate then resets to 0.25 seconds.
                if (lazerHitRate <= 0 && lazerSpawned)
                {
                    handleLazerDamage();
                    lazerHitRate = 0.25f;
                }

                // Advances to the next waypoint once the previous step ends. Linear steps end on
                // arrival; stand steps end through addMovementCounterAfterTime.
                if (!isMoving)
                {
                    // The increment comes before setMoveTo, which applies the wrap-around rule.
                    movementCounter++;
                    setMoveTo();
                    // Stand steps pick their action from flags on the new destination. Nuck plays
                    // his attack animations, and other enemies switch to the attack sprite and may
                    // fire the laser.
                    if (standTime > 0)
                    {
                        if (IsChuckFight)
                        {
                            if (enemyConfig.movementDestinations[movementCounter].kmhmh)
                            {
                                EnemyAnimator.SetAttack();
                            }
                            if (enemyConfig.movementDestinations[movementCounter].roundHouse)
                            {
                                EnemyAnimator.SetAttack2();
                            }
                        }
                        else {
                            if (minionSpriteChanger != null && minionSpriteChanger.walk.Length > 0)
                            {
                                minionSpriteChanger.setAttackAnimation();
                            }

                            if (enemyConfig.movementDestinations[movementCounter].hasLazerCoordinates)
                            {
                                handleLazer();
                            }
                        }

                        // The stand ends by a delayed call by name. isMoving stays true until that
                        // call clears it, which stops Update from advancing during the stand.
                        Invoke("addMovementCounterAfterTime", standTime);
                    }
                    isMoving = true;
                }

                if (isMoving)
                {
                    if (standTime == 0)
                    {
                        // Linear movement
                        transform.position = Vector2.MoveTowards(transform.position, moveToPosition, Time.deltaTime*speed);
                        
                        // Exact equality works here because MoveTowards returns the target itself
                        // once the remaining distance is within one step.
                        if (transform.position == moveToPosition)
                        {
                            if (enemyConfig.shootsAtPosition && enemyConfig.movementDestinations[movementCounter].shoot)
                            {
                                StartShooting();
                            }
                            isMoving = false;
                        }
                    }
                    else
                    {
                        // Fires once at the start of the stand. Clearing shootingSwitch stops
                        // repeat calls every frame until addMovementCounterAfterTime sets it again.
                        if (enemyConfig.shootsAtPosition && enemyConfig.movementDestinations[movementCounter].shoot)
                        {
                            StartShooting();
                            shootingSwitch = false;
                        }
                    }
                }
            }
            else
            {
                // Once health is 0, any running iTween on this object stops, so a dead enemy does
                // not keep gliding.
                iTween.Stop(this.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Starts the beam for the current stand waypoint. It goes from lazerSpawn to the
    /// lazerToX/lazerToY in config. The start effect takes the beam colour but keeps its own alpha.
    /// </summary>
    private void handleLazer()
    {
        audioSource.clip = audioLazerSound;
        audioSource.Play();
        handlingLazer = true;
        lazerSpawned = false;
        lazerStartAnimator.gameObject.SetActive(true);
        lazerStartInner.color = new Color(lazerColor.r, lazerColor.g, lazerColor.b, lazerStartInner.color.a);
        lazerStartOuter.color = new Color(lazerColor.r, lazerColor.g, lazerColor.b, lazerStartOuter.color.a);
        lazerStartEnergy.color = new Color(lazerColor.r, lazerColor.g, lazerColor.b, lazerStartEnergy.color.a);
        lazerStart = lazerSpawn.position;

        lazerEnd.x = enemyConfig.movementDestinations[movementCounter].lazerToX;
        lazerEnd.y = enemyConfig.movementDestinations[movementCounter].lazerToY;
        this.lazerRenderer.enabled = true;
        this.lazerRenderer.SetPosition(0, lazerStart);
        this.lazerRenderer.SetPosition(1, lazerEnd);
        // The core starts 0.01 wide. Glow and light are set to width 0 and stay invisible until
        // Update sees the "shoot" state and gives them width.
        this.lazerRenderer.SetWidth(0.01f, 0.01f);

        this.lazerGlowRenderer.enabled = true;
        this.lazerGlowRenderer.SetPosition(0, lazerStart);
        this.lazerGlowRenderer.SetPosition(1, lazerEnd);
        this.lazerGlowRenderer.SetColors(lazerGlowColor, lazerGlowColor);
        this.lazerGlowRenderer.SetWidth(0, 0);

        this.lazerLightRenderer.enabled = true;
        // The light strip runs past both ends by distance / 1.5. For example, start (0,0) and end
        // (3,0) give distance 3, so the light runs from (-2,0) to (5,0).
        float distance = Vector2.Distance(lazerStart, lazerEnd);
         Vector2 lightStart = (lazerStart - lazerEnd).normalized;
        Vector2 lightEnd = (lazerEnd - lazerStart).normalized;
        this.lazerLightRenderer.SetPosition(0, lazerStart + lightStart * (distance / 1.5f));
        this.lazerLightRenderer.SetPosition(1, lazerEnd + lightEnd * (distance / 1.5f));
        this.lazerLightRenderer.SetColors(lazerLightColor, lazerLightColor);
        this.lazerLightRenderer.SetWidth(0, 0);

        // Heading, length and unit direction are stored for the raycast in handleLazerDamage,
        // which reuses them on every tick while the beam is on.
        lazerHeading = lazerEnd - lazerStart;
        lazerDistance = lazerHeading.magnitude;
        lazerDirection = lazerHeading / lazerDistance;
    }

    /// <summary>
    /// Ends the current step like the arrival check in Update, so the next frame advances to the
    /// next waypoint.
    /// </summary>
    private void onCurvedMovementComplete()
    {
        isMoving = false;
    }
    /// <summary>
    /// Ends a stand, called by Invoke from Update. It does nothing when the enemy is dead, because
    /// Die has already torn down the beam and the route must not go on.
    /// </summary>
    private void addMovementCounterAfterTime()
    {
        if (!IsDead)
        {
            // Clearing isMoving is what makes the next Update go on to the next waypoint. Setting
            // shootingSwitch again lets the next stand shoot.
            shootingSwitch = true;
            isMoving = false;
            
            if (IsChuckFight)
            {
                // A disabled collider means Nuck is mid-peel after his first death, so his walk
                // animation is not brought back over the death animation.
                if (ColliderSelf.enabled)
                {
                    EnemyAnimator.SetWalk();
                }
            }
            if (minionSpriteChanger != null && minionSpriteChanger.walk.Length > 0)
            {
                minionSpriteChanger.setWalkAnimation();
            }
            // The beam lasts exactly as long as the stand: sound, all three line renderers and the
            // start effect are switched off together.
            if (handlingLazer)
            {
                audioSource.Stop();
                handlingLazer = false;
                lazerRenderer.enabled = false;
                lazerGlowRenderer.enabled = false;
                lazerLightRenderer.enabled = false;
                lazerStartAnimator.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Tears down the beam and restores the walk sprite like the end of a stand, but leaves
    /// isMoving and shootingSwitch unchanged.
    /// </summary>
    private void MoveAfterLazerTime(){
        if (!IsDead)
        {
            if (handlingLazer)
            {
                audioSource.Stop();
            }
            handlingLazer = false;
            lazerRenderer.enabled = false;
            lazerGlowRenderer.enabled = false;
            lazerLightRenderer.enabled = false;
            lazerStartAnimator.gameObject.SetActive(false);
            if (minionSpriteChanger != null && minionSpriteChanger.walk.Length > 0)
            {
                minionSpriteChanger.setWalkAnimation();
            }
        }
    }

    /// <summary>
    /// CancelInvoke drops every pending call by name on this component before recycling. Otherwise
    /// a reused enemy could receive a stale stand end, shot or peel call.
    /// </summary>
    public void DestroyMeAndMyChildren()
    {
        CancelInvoke();
		ObjectPoolExtensions.Recycle(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Hero shots come in two kinds. Projectiles can carry an effect, an owner and contact
        // rules. Other Damageables just deal damage and disappear unless they are indestructible.
        if (other.CompareTag("HeroBullet"))
        {
            var b = other.GetComponent<Damageable>();
            EffectType effectType = EffectType.Default;
            if (b is Projectile)
            {
                effectType = (b as Projectile).ProjectileEffect;
            }

            if (b is Projectile)
            {
                var proj = b as Projectile;
                // A projectile whose EnemyParent is this enemy does no damage to it. Its explosion
                // below can still go off.
                if (proj.EnemyParent != this)
                {
                    if (proj.Type == ProjectileType.Default)
                    {
                        isDefaultProjectileHit = true;
                    }

                    Hit(b.Damage, effectType, other.gameObject);

                    // Reads as !indestructible || (IsBoss && DestroyOnBossContact), because &&
                    // binds tighter. A piercing shot is therefore still used up when it hits a
                    // boss and has DestroyOnBossContact set.
                    if (!b.IsIndestructible || this.IsBoss && proj.DestroyOnBossContact)
                    {
						ObjectPoolExtensions.Recycle(other.gameObject);
                    }
                }

                if (proj.ExplodeOnEnemyContact)
                {
                    var go = ObjectPoolExtensions.Spawn(defaultExplosionEffect, transform.position, Quaternion.identity);
                    go.GetComponent<Animator>().SetTrigger("explode");
                }
            }
            else
            {
                Hit(b.Damage, effectType, other.gameObject);
                if (!b.IsIndestructible)
                {
					ObjectPoolExtensions.Recycle(other.gameObject);
                }
            }

        }
        else if (other.CompareTag("Player"))
        {
			// Contact with the hero hurts this enemy, not the hero, through CollidedWithHero.
			CollidedWithHero ();
        }
    }

	// When transitioning from one level to another, the hero is near the enemy, so 
	// it keeps on taking damage
	void OnTriggerStay2D(Collider2D other) {
		if (other.CompareTag ("Player")) {
			CollidedWithHero ();
		}
	}

	/// <summary>
	/// Rate-limited contact damage. For example, with DamageOnEnemyCollisionRate 0.5 and the last
	/// hit at 10.0s, the next hit can land only after 10.5s. Contact does nothing while the hero's
	/// collision damage is 0.
	/// </summary>
	private void CollidedWithHero(){

		if (HeroController.Instance.DamageOnEnemyCollision > 0f && Time.time > LastHeroCollisionDamage + HeroController.Instance.DamageOnEnemyCollisionRate) {
			// Calls the one-argument Hit overload. It does not go through the bullet path, so no
			// projectile effect or owner check applies.
			Hit (HeroController.Instance.DamageOnEnemyCollision);
			LastHeroCollisionDamage = Time.time;
		}
	}

    /// <summary>
    /// Override that sends base-class hit calls through the full path below, with no bullet, so
    /// passive items see a null bullet.
    /// </summary>
    public override void Hit(float damage, EffectType effectType)
    {
        Hit(damage, effectType, null);
    }

    /// <summary>
    /// Final damage comes out in order: bosses take double from anything except default
    /// projectiles, then a critical roll may add a flat bonus. For example, a boss hit for 3 by a
    /// special shot takes 6, or 6 plus CriticalHitDamage on a critical.
    /// </summary>
    public void Hit(float damage, EffectType effectType, GameObject bullet)
    {
        if (this.IsBoss)
        {
            if (!isDefaultProjectileHit)
                damage = damage + damage;
        }

        // The flag is cleared before the death check, so a hit on a dead enemy does not carry it
        // over to a later hit.
        isDefaultProjectileHit = false;

        if (this.IsDead) return;
        lastHitEffect = effectType;
        audioSource.clip = audioEnemyHit;
        audioSource.Play();
        // The impact point is spread randomly up to 0.05 below and to the left of the enemy's
        // centre. It is parented so it follows the enemy.
        impactOffset.x = transform.position.x - 0.05f + UnityEngine.Random.Range(0, 0.05f);
        impactOffset.y = transform.position.y - 0.05f + UnityEngine.Random.Range(0, 0.05f);
        GameObject impactGO = ObjectPoolExtensions.Spawn(this.impactEffect, impactOffset, Quaternion.identity);
        impactGO.transform.SetParent(transform);
        impactGO.GetComponent<SpriteRenderer>().sortingLayerName = "Projectiles";
		// CriticalHitChance is treated as a percentage against a roll from 0 to 100. An Amount of
		// 25 gives about one critical in four.
		if( UnityEngine.Random.Range(0f,100f) < HeroController.Instance.CriticalHitChance.Amount)
		{
			damage += HeroController.Instance.CriticalHitDamage.Amount;

			var criticalHitTextGo = ObjectPoolExtensions.Spawn(criticalHitText);
			criticalHitTextGo.transform.SetParent(transform);
			criticalHitTextGo.GetComponentInChildren<Text>().text = I18N.Instance.Get("critical");
			criticalHitTextGo.transform.localPosition = new Vector3(0, spriteRenderer.bounds.size.y / 2f + 0.1f);
		}
        if (minionSpriteChanger != null)
        {
            minionSpriteChanger.setHitAnimation();
        }
		// Items run before the base applies damage, so an item that reacts to hits sees the enemy
		// with its health before this hit.
		HandleOnEnemyHitItems(bullet);
		base.Hit(damage, effectType);
    }

    /// <summary>
    /// Reuses the critical-hit text prefab to float any text just above the sprite's top edge.
    /// </summary>
    public void ShowActionText(string text)
    {
        var criticalHitTextGo = ObjectPoolExtensions.Spawn(criticalHitText);
        criticalHitTextGo.transform.SetParent(transform);
        criticalHitTextGo.GetComponentInChildren<Text>().text = text;
        criticalHitTextGo.transform.localPosition = new Vector3(0, spriteRenderer.bounds.size.y / 2f + 0.1f);
    }

    /// <summary>
    /// Goes through the hero's passive items in list order and calls back each one that reacts to
    /// enemy hits. bullet may be null.
    /// </summary>
    private void HandleOnEnemyHitItems(GameObject bullet)
    {
        for (int i = 0; i < HeroController.Instance.PassiveItems.Count; i++)
        {
            var item = HeroController.Instance.PassiveItems[i];

            if (item is OnEnemyHitItem)
            {
                (item as OnEnemyHitItem).OnEnemyHit(this, bullet);
            }
        }
    }

    /// <summary>
    /// Invoked 2 seconds after Nuck's first death. It restores full health and a working collider
    /// and marks the alien phase active, so the next Die goes down the second-phase path.
    /// </summary>
    public void ChuckPeeled()
    {
        CurrentHealth = enemyConfig.health;
        RefreshHealthBar();
        ColliderSelf.enabled = true;
        EnemyAnimator.isAlienActive = true;
        EnemyAnimator.SetWalk();

    }

    public override void Die(EffectType effectType)
    {
        // For Nuck, his laser is always stopped first, whichever phase is dying.
        if (IsChuckFight)
        {
            StopNuckLazer();
        }
        // First Nuck death: plays the death animation, makes him untouchable and schedules the
        // peel. It returns early, so no kill, drop or corpse handling happens.
        if (IsChuckFight && !EnemyAnimator.isAlienActive)
        {
            EnemyAnimator.SetDie();
            ColliderSelf.enabled = false;
            Invoke("ChuckPeeled", 2);
            return;
        }

        if (IsChuckFight && EnemyAnimator.isAlienActive)
        {
            // Only on level 6 at difficulty 1 does the alien's death start the final-boss outro.
            // That path marks the enemy dead and returns without registering a kill or dropping
            // items.
            if (GameController.Instance.currentLevelNumber == 6 && GameController.Instance.difficulty == 1)
            {
                EnemyAnimator.setAlienIntro();
                GameController.Instance.StartFinalBossOutro(this);
                // Hide healthbar
                if (healthBar != null)
                    healthBar.transform.parent.gameObject.SetActive(false);

                IsDead = true;
                return;
            }
        }
        ColliderSelf.enabled = false;
        if (IsChuckFight)
        {
            EnemyAnimator.SetDie();
        }
        // The sprite-changer death animation is used only with defaultDeathAnimation and death
        // frames. Otherwise an Animator on this object gets the "die" trigger, if there is one.
        if (minionSpriteChanger != null && minionSpriteChanger.die.Length > 0 && defaultDeathAnimation)
        {
            EnemyAnimator.SetDie();
            minionSpriteChanger.setDieAnimation();
        }
        else if (this.GetComponent<Animator>() != null)
        {
            this.GetComponent<Animator>().SetTrigger("die");
        }

        if (lazerRenderer)
        {
            lazerRenderer.enabled = false;
            lazerGlowRenderer.enabled = false;
            lazerLightRenderer.enabled = false;
            lazerStartAnimator.gameObject.SetActive(false);
        }

        if (handlingLazer)
        {
            audioSource.Stop();
            handlingLazer = false;
        }

        IsDead = true;
        SourceScript.enabled = false;

		// Corpse handling: a non-boss stays when the corpse count is below MaxCorpses and the roll
		// is within CorpseStayRate, otherwise it is recycled after 2 seconds. Bosses always keep
		// their corpse.
		bool corpseStay = false;
		if( !this.IsBoss && GameController.Instance.DeadEnemies.Count < GameController.Instance.MaxCorpses && UnityEngine.Random.Range(0f,1f) <= GameController.Instance.CorpseStayRate)
		{
			corpseStay = true;
		} else if( !this.IsBoss )
		{
			this.Invoke("DestroyMeAndMyChildren", 2.0f);
			corpseStay = false;
		} else {
			corpseStay = true;
		}


        GameController.Instance.EnemyGotKilled(this, corpseStay);


        if (instantExplosion && shadowGO)
        {
            shadowGO.SetActive(false);
        }

        // Drops happen for every normal death, whether or not the corpse stays.
        HandleEnemyDrop();

        if (instantExplosion)
        {
			GameObject go;
			// 60% of deaths give one centred explosion. The other 40% give 1 to 3, because
			// Random.Range with ints excludes its upper bound. The first is centred and the rest
			// are shifted 0.1 to 0.2 up and to the right. Any effect other than Default uses the
			// lightning explosion.
			if (UnityEngine.Random.Range(0f,1f) <= 0.6f)
			{
				
				if(effectType == EffectType.Default)
				{
					go = ObjectPoolExtensions.Spawn(defaultExplosionEffect, transform.position, Quaternion.identity);
				} else {
					go = ObjectPoolExtensions.Spawn(lightningExplosion, transform.position, Quaternion.identity);
				}
				go.GetComponent<Animator>().SetTrigger("explode");
			} else {
				int count = UnityEngine.Random.Range(1,4);
				for(int i= 0; i < count; i++ )
				{
					if(i == 0)
					{
						if(effectType == EffectType.Default)
						{
							go = ObjectPoolExtensions.Spawn(defaultExplosionEffect, transform.position, Quaternion.identity);
						} else {
							go = ObjectPoolExtensions.Spawn(lightningExplosion, transform.position, Quaternion.identity);
						}
					} else {
						if(effectType == EffectType.Default)
						{
							go = ObjectPoolExtensions.Spawn(defaultExplosionEffect, new Vector2(transform.position.x + UnityEngine.Random.Range(0.1f,0.2f), transform.position.y + UnityEngine.Random.Range(0.1f,0.2f)), Quaternion.identity);
						} else {
							go = ObjectPoolExtensions.Spawn(lightningExplosion, new Vector2(transform.position.x + UnityEngine.Random.Range(0.1f,0.2f), transform.position.y + UnityEngine.Random.Range(0.1f,0.2f)), Quaternion.identity);
						}
					}
					go.GetComponent<Animator>().SetTrigger("explode");
				}
			}
            // The corpse moves to the DeadEnemies layer only with instant explosions. Otherwise
            // Explode does this later.
            SetSorting("DeadEnemies", 0);
        }

        if (healthBar != null)
        {
            // Hide healthbar
            healthBar.transform.parent.gameObject.SetActive(false);
        }
		GameController.Instance.ScreenShake.StartShake(0.02f, 0.2f);

        // Attaching the corpse to the active background makes it scroll with the level. Reset
        // detaches it again.
        transform.SetParent(TileGenerator.Instance.GetActiveBackground());
    }

    /// <summary>
    /// Public explosion for enemies without instantExplosion. It picks the effect from the last hit
    /// and places it 0.275 below the centre, then moves the sprite to the DeadEnemies layer.
    /// </summary>
    public void Explode(){
        if (shadowGO != null)
        {
            shadowGO.SetActive(false);
        }

        if (lastHitEffect == EffectType.Default)
        {
            var go = ObjectPoolExtensions.Spawn(defaultExplosionEffect, transform.position, Quaternion.identity);
            go.transform.position = new Vector2(transform.position.x, transform.position.y - 0.275f);
            var explosion = go.GetComponent<EnemyExplosion>();

            go.GetComponent<Animator>().SetTrigger("explode");
        }
        else
        {
            var go = ObjectPoolExtensions.Spawn(lightningExplosion, transform.position, Quaternion.identity);
            go.transform.position = new Vector2(transform.position.x, transform.position.y - 0.275f);
            var explosion = go.GetComponent<EnemyExplosion>();

            go.GetComponent<Animator>().SetTrigger("explode");
        }

        SetSorting("DeadEnemies", 0);
    }

    private enum DropType{Refill, Item, Card}
    /// <summary>
    /// Drops every configured refill, item and card, in that order. The GameObjects held in the
    /// config lists are moved themselves; no copy is made here.
    /// </summary>
    private void HandleEnemyDrop()
    {
        GameObject item;
        for (var i = 0; i < enemyConfig.RefillsToDrop.Count; i++)
        {
            item = enemyConfig.RefillsToDrop[i];
            item.transform.position = transform.position;
            item.transform.rotation = Quaternion.identity;
            DropItem(item, DropType.Refill);
        }

        for (var i = 0; i < enemyConfig.ItemsToDrop.Count; i++)
        {
            item = enemyConfig.ItemsToDrop[i];
            DropItem(item, DropType.Item);
        }

        for (var i = 0; i < enemyConfig.CardsToDrop.Count; i++)
        {
            item = enemyConfig.CardsToDrop[i];
            DropItem(item, DropType.Card);
        }
    }

    /// <summary>
    /// Throws one drop out with physics. The Rigidbody is made dynamic and the animator paused for
    /// 0.8 seconds, and then StopItemFalling freezes the drop in place.
    /// </summary>
    private void DropItem(GameObject item, DropType dropType)
    {
        audioSource.clip = audioItemDrop;
        audioSource.Play();
        item.transform.position = transform.position;
        var rb = item.GetComponent<Rigidbody2D>();
        Animator anim = null;

        if (dropType == DropType.Card){
            anim = item.GetComponent<CardController>().cardAnim;
        }
        else
        {
            anim = item.GetComponent<Animator>();
        }

        anim.enabled = false;

        rb.isKinematic = false;

        float xVel;

        // The horizontal throw points away from the nearer screen edge. For example, with
        // MaximumScreen.x = 3, an enemy at x < -1 throws right, one at x > 1 throws left, and one
        // in between throws either way.
        if (transform.position.x < -GameController.MaximumScreen.x / 3f)
        {
            //if enemy is on the left side of the screen
            xVel = UnityEngine.Random.Range(0.1f, 1.2f);

        }
        else if (transform.position.x > GameController.MaximumScreen.x / 3f)
        {
            //if enemy is on the right side of the screen
            xVel = UnityEngine.Random.Range(-1.2f, -0.1f);
        }
        else
        {
            //if enemy is in the middle of the screen
            xVel = UnityEngine.Random.Range(-0.7f, 0.7f);
        }

        float yVel;

        // Enemies in the lower half throw drops higher, so drops from low enemies rise about as
        // far as those from high ones.
        if (transform.position.y > 0)
            //if enemy is in the top half of the screen
            yVel = UnityEngine.Random.Range(3f, 3.5f);
        else
            //if enemy is in the bottom half of the screen
            yVel = UnityEngine.Random.Range(4f, 4.5f);

        rb.velocity = new Vector2(xVel, yVel);
        StartCoroutine(StopItemFalling(rb, anim, dropType));
    }

    /// <summary>
    /// After the 0.8 second toss the drop is frozen, its animator restarted, and it is attached to
    /// the active container. It is then recorded in the GameController list for its type.
    /// </summary>
    IEnumerator StopItemFalling(Rigidbody2D itemRigidbody, Animator itemAnim, DropType dropType)
    {
        yield return new WaitForSeconds(0.8f);
        // A drop destroyed during the wait compares equal to null in Unity, so it is left
        // unregistered.
        if (itemRigidbody != null)
        {
            itemRigidbody.isKinematic = true;
            itemAnim.enabled = true;

            itemRigidbody.transform.SetParent(TileGenerator.Instance.GetActiveContainer());
            switch (dropType)
            {
                case DropType.Refill:
                    GameController.Instance.DroppedRefills.Add(itemRigidbody.gameObject);
                    break;
                case DropType.Item:
                    GameController.Instance.DroppedItems.Add(itemRigidbody.gameObject);
                    break;
                case DropType.Card:
                    GameController.Instance.DroppedCards.Add(itemRigidbody.gameObject);
                    break;
            }
        }
    }

    /// <summary>
    /// Negating the x scale mirrors the sprite. The new Vector3 sets z scale to 0, and the flag
    /// toggles so setMoveTo's next comparison matches the new facing.
    /// </summary>
    private void FlipEnemyMovement()
    {
        //flip sprite

        this.spriteRenderer.transform.localScale = new Vector3(this.spriteRenderer.transform.localScale.x * -1,
               this.spriteRenderer.transform.localScale.y);

        IsMovingRight = !IsMovingRight;
    }

	/// <summary>
	/// Returns one line per unique item and then per refill, each ending in a newline. Cards are
	/// not listed, and an enemy with no such drops returns an empty string.
	/// </summary>
	public string ListItemsThatMinionDrops()
	{
		string i = string.Empty;

		foreach( var item in enemyConfig.ItemsToDrop)
		{
			i += "uniqueItem: " + item.name + "\n";
		}

		foreach( var item in enemyConfig.RefillsToDrop)
		{
			i += "refillItem: " + item.name + "\n";
		}

		return i;
	}

    /// <summary>
    /// Starts Nuck's laser: the sound, then activation of the laser controller. ShowNuckLazer
    /// spawns the visible beam separately.
    /// </summary>
    public void StartNuckLazer()
    {
        audioSource.clip = audioLazerSound;
        audioSource.Play();
        nuckLazerController.gameObject.SetActive(true);
        nuckLazerController.Activate();
    }
    public void ShowNuckLazer()
    {
        nuckLazerController.SpawnLazer();
    }
    /// <summary>
    /// Safe to call on enemies without a Nuck laser, which is why Die can call it for any Chuck
    /// fight.
    /// </summary>
    public void StopNuckLazer()
    {
        if (nuckLazerController != null)
        {
            audioSource.Stop();
            nuckLazerController.Deactivate();
            nuckLazerController.gameObject.SetActive(false);
        }
    }

    public void ShootFireBall()
    {
        // Aims like LaunchMissile, with only z and w kept for a flat 2D turn. Damage is fixed at
        // 0.5 and MoveSpeed at (0, 3), overwriting the pooled projectile's previous values.
        Quaternion rotation = Quaternion.LookRotation(fireBallSpawn.position - HeroController.Instance.transform.position, Vector3.forward);
        rotation.x = 0;
        rotation.y = 0;
        GameObject fireBall = ObjectPoolExtensions.Spawn(fireBallPrefab, fireBallSpawn.position, rotation);
        Projectile projectile = fireBall.GetComponent<Projectile>();
        projectile.Damage = 0.5f;
        projectile.MoveSpeed = new Vector2(0, 3);
    }

    public void ShowSpeechBubble(String text)
    {
        StartCoroutine(DoShowSpeechBubble(text));
    }

    IEnumerator DoShowSpeechBubble(string text)
    {


        RectTransform speechBubbleRect = speechBubbleContainer.GetComponent<RectTransform>();


        // A bubble that is already visible is left unchanged, new text included. Call
        // HideSpeechBubble first to replace it.
        if (!speechBubbleContainer.activeSelf)
        {
            speechBubbleContainer.SetActive(true);
            speechBubbleTxt.text = text;


            // Waits a frame so the ContentSizeFitter has laid out the new text before its size is
            // measured.
            yield return new WaitForEndOfFrame();

            ContentSizeFitter sizeFitter = speechBubbleRect.GetComponent<ContentSizeFitter>();
            Vector2 size = speechBubbleRect.sizeDelta;

            // Bubbles wider than 200 units are fixed at 200 wide and the fitter stops controlling
            // width. Shorter text keeps its preferred width.
            if (size.x > 200)
            {
                sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                speechBubbleRect.sizeDelta = new Vector2(200, speechBubbleRect.sizeDelta.y);
            }
            else
            {
                sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
        }
    }

    public void HideSpeechBubble()
    {
        speechBubbleContainer.SetActive(false);
    }

}
