/*
 * Drives the player's hero as a single shared instance: it holds the hero's combat and movement
 * stats, moves the hero from mouse, stick or d-pad input, fires the held active item, and shows a
 * timed speech bubble. Awake sets Instance, fetches the sibling HeroShoot, HeroLoot and HeroHealth
 * components, then calls Reset, which writes default stats into them. Start builds HeroAnimator,
 * which HandleMovement, Die and the move methods call into, so Update's movement only works once
 * Start has run. Each frame Update checks active-item input first, then any pending hint bubble,
 * then movement. Enemy kills reach passive items through EnemyGotKilled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using ProMouse_DLL;
using Random = UnityEngine.Random;

/// <summary>
/// Start passes the sprite renderer and white to the inherited init, and HitSwitch runs the
/// inherited whiteSprite coroutine.
/// </summary>
public class HeroController : HitIndicatorBase
{
    [Header("Visual")]
    public Animator heroAnim;
    public SpriteRenderer spriteRenderer;
    public GameObject shadow;
    public GameObject heroSpeechBubble;

    [Header("Health")]
    public HeroHealth heroHealth;

    [Header("Passive Items")]
    public GameObject passiveItemsContainer;
    public GameObject passiveItemPrefab;

    [Header("Active Item")]
    public Image activeItemGreyUI;
    public Image activeItemUI;
    public GameObject activeItemTriggerContainer;
    public Image activeItemTriggerImage;

    /// <summary>
    /// Null means no item is held, and TriggerActiveItem then does nothing.
    /// </summary>
    public ActiveItem LootedActiveItem { get; set; }
    public List<PassiveItem> PassiveItems { get; private set; }
    /// <summary>
    /// Created in Start as an invisible last child of passiveItemsContainer;
    /// GetPassiveItemMovePosition reads its position.
    /// </summary>
    public GameObject NewPassiveItemPlaceHolder { get; set; }

    private Vector3 touchStartPosition;
    private Vector3 heroStartPosition;
    /// <summary>
    /// Used by both move methods to decide when to flip facing. MoveHero stores the requested
    /// target here, while MoveHeroDirect stores the position actually reached.
    /// </summary>
    private Vector3 lastMoveTo;

    public static HeroController Instance { get; private set; }
    public HeroShoot HeroShoot { get; private set; }
    public HeroHealth HeroHealth { get; private set; }
    public HeroLoot HeroLoot { get; private set; }
    /// <summary>
    /// Reset replaces these with new BaseStat objects rather than changing the existing ones, so a
    /// caller still holding an earlier instance keeps the old values.
    /// </summary>
    public BaseStat Damage { get; set; }
    public BaseStat Luck { get; set; }
    public BaseStat MoveSpeed { get; set; }
    public BaseStat RelativeMovementSpeedMultiplier { get; set; }
    public BaseStat CriticalHitChance { get; set; }
    public BaseStat CriticalHitDamage { get; set; }
    public BaseStat CoolDown { get; set; }

    private GameObject heroSpeechBubbleGO;
    private Animator heroSpeechBubbleAnim;
    public Text heroSpeechBubbleTxt;
    private RectTransform heroSpeechBubbleRect;

    public AudioSource audioSource;
    public AudioClip audioDie;
    public AudioClip audioHeroHit;
    public AudioClip audioRevenge;
    public AudioClip audioHahaha;
    public AudioClip audioUltimateReady;
    public AudioClip audioSomethingRed;

    void Awake()
    {
        Instance = this;
        // HeroShoot and HeroHealth must be fetched before Reset, which writes ShootRate,
        // DamageOnHit and the other shooting flags into them.
        HeroShoot = GetComponent<HeroShoot>();
        HeroLoot = GetComponent<HeroLoot>();
        PassiveItems = new List<PassiveItem>();
        HeroHealth = GetComponent<HeroHealth>();

        Reset();

        // The bubble is parented to the hero at local (-0.1, 0.15) and deactivated, because
        // ShowSpeechBubble only starts when activeSelf is false.
        heroSpeechBubbleGO = heroSpeechBubble.Spawn();
        heroSpeechBubbleTxt = heroSpeechBubbleGO.GetComponentInChildren<Text>();
        heroSpeechBubbleRect = heroSpeechBubbleGO.GetComponent<RectTransform>();
        heroSpeechBubbleGO.transform.SetParent(transform);
        heroSpeechBubbleGO.transform.localPosition = new Vector3(-0.1f, 0.15f);
        heroSpeechBubbleAnim = heroSpeechBubbleGO.GetComponent<Animator>();
        heroSpeechBubbleGO.SetActive(false);

        WingmanList = new List<Wingman>();
        CloneList = new List<HeroCloneController>();
        ClonesDoPassiveItems = false;
    }

    public HeroAnimator HeroAnimator { get; private set; }

    void Start()
    {
        HeroAnimator = new HeroAnimator(heroAnim);
        HeroAnimator.SetIdle();

        init(spriteRenderer, Color.white);

        IsIdleAnimationPossible = true;

        var item = Instantiate(passiveItemPrefab);
        item.GetComponent<Image>().enabled = false;
        item.transform.SetParent(passiveItemsContainer.transform);
        NewPassiveItemPlaceHolder = item;
    }

    public void Reset()
    {
        HeroHealth.DamageOnHit = 0.5f;
        MoveSpeed = new BaseStat(10f);
        RelativeMovementSpeedMultiplier = new BaseStat(10f);

        IsFirstClick = true;
        IsMovingRight = true;

        HeroShoot.ShootRate = new BaseStat(0.25f);
        Damage = new BaseStat(1f);
        CriticalHitChance = new BaseStat(5f);
        CriticalHitDamage = new BaseStat(0.25f);
        CoolDown = new BaseStat(0f);
        HeroShoot.IsBulletIndestructible = false;
        HeroShoot.IsSpreadShot = true;
        HeroShoot.IsDefaultShooting = true;
        HeroShoot.BulletCount = 1;

        // destroy passive items
        for (int i = 0, n = passiveItemsContainer.transform.childCount; i < n; i++)
        {
            Destroy(passiveItemsContainer.transform.GetChild(i).gameObject);
        }

        // destroy active item
        if (LootedActiveItem != null)
        {
            Destroy(LootedActiveItem.gameObject);
        }
        // Clears both active-item icons, so no item is shown after a reset.
        activeItemGreyUI.sprite = null;
        activeItemUI.sprite = null;
    }

    public void PlayUltimateReadySound()
    {
        audioSource.PlayOneShot(audioUltimateReady);
    }

    public void PlaySomethingRedAudio()
    {
        audioSource.PlayOneShot(audioSomethingRed);
    }

    public Vector2 GetPassiveItemMovePosition()
    {
        // The placeholder's transform position is passed to ViewportToWorldPoint as viewport
        // coordinates; the Vector3 result is narrowed to Vector2, so z is dropped.
        return GameController.Instance.gameCamera.ViewportToWorldPoint(NewPassiveItemPlaceHolder.transform.position);
    }

    public void HitSwitch()
    {
        audioSource.PlayOneShot(audioHeroHit);
        StartCoroutine(whiteSprite());
    }

    public void Die()
    {
        // Assigning the clip and calling Play replaces whatever the source was playing, unlike the
        // PlayOneShot calls used elsewhere.
        audioSource.clip = audioDie;
        audioSource.Play();

        Object.Destroy(shadow);
        HeroAnimator.SetDie();

        GameController.Instance.HeroGotKilled();
    }

    public void EnemyGotKilled(EnemyController enemy)
    {
        // Only items that are OnEnemyKilledItem get the callback. A callback that adds to or
        // removes from PassiveItems during this foreach makes the enumerator throw
        // InvalidOperationException.
        foreach (var item in PassiveItems)
        {
            if (item is OnEnemyKilledItem)
            {
                ((OnEnemyKilledItem)item).OnEnemyKilled(enemy);
            }
        }
    }

    /// <summary>
    /// Acts only while alive, in the Playing phase and with an item held. The trigger visual shows
    /// only when the item reports it is triggerable, but Trigger is called either way.
    /// </summary>
    public void TriggerActiveItem()
    {
        if (!HeroHealth.IsDead && GameController.Instance.CurrentGamePhase == GamePhase.Playing && LootedActiveItem != null)
        {
            if (LootedActiveItem.IsTriggerable())
            {
                // Plays whatever clip is currently loaded on the shared sound handler, and is
                // skipped when no clip is set.
                if (SoundEffectsHandler.Instance.audioSource.clip != null)
                {
                    SoundEffectsHandler.Instance.audioSource.Play();
                }

                activeItemTriggerContainer.SetActive(true);
            }

            LootedActiveItem.Trigger();
        }
    }

    void Update()
    {
        HandleTriggerActiveItem();

        // If another bubble is already showing, ShowSpeechBubble ignores the call, but the flag is
        // still cleared here, so that hint is not retried.
        if (IsPendingActiveItemHint)
        {
            // must not trigger before bossfight is won (when message is displayed)
            if (GameController.Instance.CurrentGamePhase == GamePhase.Playing
                && !GameController.Instance.IsPostBossPhase)
            {
                Instance.ShowSpeechBubble(GeneralConfig.Config.GetActiveItemHintTxt(), 0, 5, false);
                IsPendingActiveItemHint = false;
            }
        }

        if (!HeroHealth.IsDead)
        {
            // Movement runs in Playing and both taunt phases; in any other phase, or once dead,
            // the hero stays still.
            if (GameController.Instance.CurrentGamePhase == GamePhase.Playing
                || GameController.Instance.CurrentGamePhase == GamePhase.PreTauntScene
                || GameController.Instance.CurrentGamePhase == GamePhase.PostTauntScene)
            {
                HandleMovement();
            }
        }
    }

    void HandleTriggerActiveItem()
    {
        // The else-if chain fires the item at most once per frame, even if right mouse and space
        // go down together. The gamepad's Action1 is checked only when neither of those was
        // pressed.
        if (GameController.Instance.CurrentGamePhase == GamePhase.Playing)
        {
            // check keypress
            if (Input.GetMouseButtonDown(1))
            {
                TriggerActiveItem();
            }
            else if (Input.GetKeyDown("space"))
            {
                TriggerActiveItem();
            }
            else
            {
                var device = InputManager.ActiveDevice;

                if (device.Action1.WasPressed)
                {
                    TriggerActiveItem();
                }
            }
        }
    }

    IEnumerator SetCursor()
    {
        yield return new WaitForEndOfFrame();
        // Moves the system cursor to the hero's screen x and to the screen y of a point 0.2 below
        // the hero, which undoes the +0.2 offset HandleMovement adds. For example, with the hero
        // at world y 1.2 the cursor lands at y 1.0, whose target is 1.2 again.
        ProMouse.Instance.SetCursorPosition(
            (int)Camera.main.WorldToScreenPoint(transform.position).x,
            (int)Camera.main.WorldToScreenPoint(new Vector2(transform.position.x, transform.position.y - 0.2f)).y);
    }

    /// <summary>
    /// Set when movement starts and cleared when the hero goes idle; it makes the animation and
    /// sprite-offset reset happen once per run of movement.
    /// </summary>
    bool isMovementInited;

    void HandleMovement()
    {
        // A held left mouse button takes priority over the gamepad. The hero heads for the point
        // 0.2 world units above the cursor.
        if (Input.GetMouseButton(0))
        {
            if (!isMovementInited)
            {
                HeroAnimator.SetMoving();
                spriteRenderer.transform.localPosition = new Vector2(0, 0);
                isMovementInited = true;
            }

            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            MoveHeroDirect(new Vector3(mousePos.x, mousePos.y + 0.2f));
        }
        else
        {
            var device = InputManager.ActiveDevice;

            var y = device.LeftStickY.Value;
            var x = device.LeftStickX.Value;

            // The d-pad is used only when both stick axes read exactly zero.
            if (y == 0 && x == 0)
            {
                if (device.DPad.Y != 0 || device.DPad.X != 0)
                {
                    y = device.DPad.Y;
                    x = device.DPad.X;
                }
            }

            if (y != 0 || x != 0)
            {
                // Each frame's target is at most 0.075 units per axis from the current position.
                // MoveHeroDirect then caps the step at MoveSpeed × deltaTime: at the default speed
                // of 10 and 60 fps that cap is about 0.167, so the full 0.075 is reached and the
                // stick offset sets the pace.
                MoveHeroDirect(new Vector2(transform.position.x + x * 0.075f,
                    transform.position.y + y * 0.075f));

                if (!isMovementInited)
                {
                    spriteRenderer.transform.localPosition = new Vector2(0, 0);
                    isMovementInited = true;
                }
            }
            else
            {
                // With no input, the hero goes idle only when idle is allowed and fire is not
                // held. Holding fire keeps or starts the moving animation while the hero stands
                // still. With idle not allowed and fire not held, nothing changes.
                if (IsIdleAnimationPossible && !GameController.Instance.IsFirePressed())
                {
                    isMovementInited = false;
                    HeroAnimator.SetIdle();
                }
                else if (GameController.Instance.IsFirePressed() && !isMovementInited)
                {
                    HeroAnimator.SetMoving();
                    spriteRenderer.transform.localPosition = new Vector2(0, 0);
                    isMovementInited = true;
                }
            }
        }
    }

    public void ResetMovement()
    {
        // Re-anchors relative movement at the hero's current position; the touch anchor changes
        // only when a touch is present.
        if (Input.touchCount > 0)
            touchStartPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
        heroStartPosition = transform.position;
    }

    void InitRelativeMovement(Vector3 controlPosition)
    {
        touchStartPosition = controlPosition;
        heroStartPosition = transform.position;

        HeroAnimator.SetMoving();
        spriteRenderer.transform.localPosition = new Vector2(0, 0);
        isMovementInited = true;
    }

    Vector3 lastMousePosition;
    bool wasMouseOutOfScreen;
    bool resetCursor;

    /// <summary>
    /// Relative movement: the target is heroStartPosition plus modifier, and the speed is MoveSpeed
    /// × RelativeMovementSpeedMultiplier, which is 10 × 10 = 100 units per second at Reset
    /// defaults.
    /// </summary>
    void MoveHero(Vector3 modifier)
    {
        var moveTo = heroStartPosition + modifier;

        // Flipping needs more than 0.02 units of travel against the current facing. With
        // lastMoveTo.x at 1.00 and the hero facing left, 1.01 does not flip it but 1.03 does.
        if (moveTo.x > lastMoveTo.x && !IsMovingRight)
        {
            if (moveTo.x - lastMoveTo.x > 0.02f)
            {
                FlipHeroMovement();
            }
        }
        else if (moveTo.x < lastMoveTo.x && IsMovingRight)
        {
            if (lastMoveTo.x - moveTo.x > 0.02f)
            {
                FlipHeroMovement();
            }
        }

        var moveSpeed = MoveSpeed.Amount * RelativeMovementSpeedMultiplier.Amount;

        var newMovePos = Vector3.MoveTowards(transform.position, heroStartPosition + modifier,
            moveSpeed * Time.deltaTime);

        HeroAnimator.SetMoving();

        // Off-screen steps are clipped per axis. If only x would leave the screen, x is kept and
        // the new y is taken; if only y would leave, y is kept and the new x is taken; if both
        // would leave, the hero stays where it is.
        if (!GameController.IsOutOfScreen(newMovePos))
        {
            transform.position = newMovePos;
        }
        else
        {
            if (GameController.IsLeftOutOfScreen(newMovePos) || GameController.IsRightOutOfScreen(newMovePos))
            {
                if (GameController.IsTopOutOfScreen(newMovePos) ||
                    GameController.IsBottomOutOfScreen(newMovePos))
                {
                    transform.position = transform.position;
                }
                else
                {
                    transform.position = new Vector3(transform.position.x, newMovePos.y);
                }
            }
            else
            {
                transform.position = new Vector3(newMovePos.x, transform.position.y);
            }
        }

        lastMoveTo = heroStartPosition + modifier;
    }

    void MoveHeroDirect(Vector3 moveTo)
    {
        if (moveTo.x > lastMoveTo.x && !IsMovingRight)
        {
            if (moveTo.x - lastMoveTo.x > 0.02f)
            {
                FlipHeroMovement();
            }
        }
        else if (moveTo.x < lastMoveTo.x && IsMovingRight)
        {
            if (lastMoveTo.x - moveTo.x > 0.02f)
            {
                FlipHeroMovement();
            }
        }

        // The target is clamped so the sprite's half-width and half-height stay inside the
        // viewport, with edges at ± the GameController maximum. For example, with a maximum X of 3
        // and a width of 0.4, a target x of 3.0 puts the right edge at 3.2, so x becomes 2.8.
        var spriteSize = spriteRenderer.bounds.size;
        var w = spriteSize.x;
        var h = spriteSize.y;

        if (GameController.IsLeftOutOfViewport(new Vector2(moveTo.x - w/2, moveTo.y)))
        {
            moveTo = new Vector2(- GameController.GetMaximumWorldPointX()+w/2, moveTo.y);
        }

        if (GameController.IsRightOutOfViewport(new Vector2(moveTo.x + w/2, moveTo.y)))
        {
	        moveTo = new Vector2(GameController.GetMaximumWorldPointX()-w/2, moveTo.y);
        }

        if (GameController.IsTopOutOfViewport(new Vector2(moveTo.x, moveTo.y + h/2)))
        {
	        moveTo = new Vector2(moveTo.x, GameController.GetMaximumWorldPointY() - h/2);
        }

        if (GameController.IsBottomOutOfViewport(new Vector2(moveTo.x, moveTo.y - h/2)))
        {
	        moveTo = new Vector2(moveTo.x, -GameController.GetMaximumWorldPointY() + h/2);
        }
        
        var newMovePos = Vector3.MoveTowards(transform.position, moveTo, MoveSpeed.Amount * Time.deltaTime);

        HeroAnimator.SetMoving();

        transform.position = newMovePos;
        lastMoveTo = newMovePos;
    }

    void FlipHeroMovement()
    {
        // Mirrors only the sprite renderer's transform. IsMovingRight must flip along with it,
        // because both move methods read it to decide the next flip.
        spriteRenderer.transform.localScale = new Vector3(spriteRenderer.transform.localScale.x * -1, spriteRenderer.transform.localScale.y);
        IsMovingRight = !IsMovingRight;
    }

    public void ShowSpeechBubble(string text, float delay, float time, bool playSound)
    { 
        // While a bubble is active, the call is dropped, including its sound. During the delay the
        // bubble is still inactive, so overlapping calls can each start a coroutine; the
        // activeSelf recheck after the delay lets only the first one show. The sound plays at
        // once, not after the delay, and is chosen 50/50 between the two clips.
        if (!heroSpeechBubbleGO.activeSelf)
        {
            StartCoroutine(DoShowSpeechBubble(text, delay, time));

            if (playSound)
            {
                if (Random.Range(0f, 1f) > 0.5f)
                {
                    audioSource.PlayOneShot(audioRevenge);
                }
                else
                {
                    audioSource.PlayOneShot(audioHahaha);
                }
            }
        }
    }

    IEnumerator DoShowSpeechBubble(string text, float delay, float time)
    {
        yield return new WaitForSeconds(delay);

        if (!heroSpeechBubbleGO.activeSelf)
        {
            heroSpeechBubbleGO.SetActive(true);

            heroSpeechBubbleTxt.text = text;

            // Waiting one frame lets the ContentSizeFitter apply the text's preferred size before
            // sizeDelta is measured.
            yield return new WaitForEndOfFrame();

            var sizeFitter = heroSpeechBubbleGO.GetComponent<ContentSizeFitter>();
            // Width is capped at 200. Text that wants 260 is set to 200 with the fitter
            // unconstrained; narrower text keeps its preferred width.
            if (heroSpeechBubbleRect.sizeDelta.x > 200)
            {
                sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                heroSpeechBubbleRect.sizeDelta = new Vector2(200, heroSpeechBubbleRect.sizeDelta.y);
            }
            else
            {
                sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }

            // On the left half of the screen, the bubble is turned 180° about Y and moved to +0.1
            // so it faces the other way. The text gets its own 180° local turn, which cancels the
            // parent's, so it still reads normally.
            if (Instance.transform.position.x < 0)
            {
                heroSpeechBubbleGO.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
                heroSpeechBubbleTxt.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                heroSpeechBubbleGO.transform.localPosition = new Vector3(0.1f, 0.15f);
            }
            else
            {
                heroSpeechBubbleGO.transform.rotation = Quaternion.Euler(Vector3.zero);
                heroSpeechBubbleTxt.transform.localRotation = Quaternion.Euler(Vector3.zero);
                heroSpeechBubbleGO.transform.localPosition = new Vector3(-0.1f, 0.15f);
            }

            // A time of 0 or less keeps the bubble up until HideSpeechBubble is called.
            if (time > 0)
            {
                StartCoroutine(HideSpeechBubble(time));
            }
        }
    }

    /// <summary>
    /// Because it returns an IEnumerator, callers must run it with StartCoroutine; calling it
    /// directly does nothing.
    /// </summary>
    public IEnumerator HideSpeechBubble(float time)
    {
        yield return new WaitForSeconds(time);

        HideSpeechBubble();
    }

    public void HideSpeechBubble()
    {
        // Only fires the hide animation; its end calls HeroSpeechBubbleController.DisableMe, which
        // deactivates the bubble, since activeSelf gates new bubbles.
        heroSpeechBubbleAnim.SetTrigger("hide");
    }

    private bool IsFirstClick { get; set; }
    /// <summary>
    /// Reset sets it to true, matching the sprite's starting scale; after that only
    /// FlipHeroMovement changes it.
    /// </summary>
    public bool IsMovingRight { get; private set; }

    public float DamageOnEnemyCollisionRate { get; set; }
    public float DamageOnEnemyCollision { get; set; }
    public bool IsIndestructable { get; set; }
    public bool IsIdleAnimationPossible { get; set; }
    public float DoubleTapTimeD { get; set; }
    /// <summary>
    /// Consumed and cleared by Update once the phase allows the hint.
    /// </summary>
    public bool IsPendingActiveItemHint { get; set; }

    /// <summary>
    /// Created empty in Awake; Reset does not clear this list or CloneList.
    /// </summary>
    public List<Wingman> WingmanList { get; private set; }

    public List<HeroCloneController> CloneList { get; private set; }

    public bool ClonesDoPassiveItems { get; set; }
} // ############################## class ends here ##############################
