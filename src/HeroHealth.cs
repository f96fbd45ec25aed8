/*
 * Keeps the hero's hearts and shields as float values and mirrors them in two rows of UI icons.
 * Damage from triggers or Hit first drains shields, then hearts, and starts a grace window
 * (nextDamage) during which further hits are ignored and the sprite blinks. At zero health, a
 * ResurrectItem that allows it turns the death into a fake death; otherwise the hero dies for
 * real, and Revive later restores all values. Whenever totals change, BuildHearts/BuildShields
 * recreate the icons first and RefreshHearts/RefreshShields then set their fills. Hidden
 * placeholder icons at the end of each row give pickups a target position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroHealth : Healthable
{
	[Header("Links")]
	public GameObject deathPosition;
	public GameObject gloriole;
	public GameObject deathSceneGO;

	[Header("UI")]
	public Animator healthIndicator;

	[Header("Prefabs")]
	public GameObject heartPrefab;
	public GameObject shieldPrefab;

	[Header("Container")]
	public GameObject heartsContainer;
	public GameObject shieldsContainer;

	[Header("Config")]
	public bool isGodMode;
	/// <summary>
	/// Number of shield slots; it may be fractional, and BuildShields rounds it up to whole icons.
	/// </summary>
	public float totalShields;
	/// <summary>
	/// Seconds after a hit during which Hit ignores damage; also the length of each blink loop.
	/// </summary>
	public float graceTime;
	/// <summary>
	/// Localisation keys; on a hit one is picked at random for a speech bubble 25% of the time.
	/// </summary>
	public string[] onHitKeys;

	/// <summary>
	/// Damage applied by OnTriggerEnter2D for every bullet or enemy contact.
	/// </summary>
	public float DamageOnHit { get; set; }
	public bool FakeDead { get; private set; }
	public List<GrayImage> HeartList { get; set; }
	public List<Image> ShieldList { get; set; }

	private float currentShields;
	/// <summary>
	/// Time.time before which Hit does nothing; BlinkInComplete also reads it to keep the iTween
	/// blink going.
	/// </summary>
	private float nextDamage;
	private GameObject NewHeartPlaceholder { get; set; }
	private GameObject NewShieldPlaceholder { get; set; }

	private ResurrectItem itemForResurrection;

	void Awake()
	{
		HeartList = new List<GrayImage>();
		ShieldList = new List<Image>();

		// The lists must exist before Init, because BuildHearts walks HeartList.
		Init(3);
		healthIndicator.gameObject.SetActive(true);
	}

	void Start()
	{
		healthIndicator.SetBool("lowhealth", false);
		healthIndicator.SetBool("hit", false);
	}

	public override void Init(float totalHealth)
	{
		base.Init(totalHealth);

		currentShields = totalShields;

		BuildHearts();
		BuildShields();

		//add heart placeholder
		GameObject heart = GameObject.Instantiate(heartPrefab);
		heart.GetComponent<Image>().enabled = false;
		heart.transform.SetParent(heartsContainer.transform);
		NewHeartPlaceholder = heart;
	}

	IEnumerator SimulateHit(int count)
	{
		// Applies a 0.5 hit once per second, count times; grace windows shorter than a second let
		// each hit land.
		for (int i = 0; i < count; i++)
		{
			yield return new WaitForSeconds(1f);
			Hit(0.5f);
		}
	}

	public bool HasFullHearts()
	{
		return TotalHealth == CurrentHealth;
	}

	public void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("EnemyBullet") || other.CompareTag("NuckBullet"))
		{
			// A bullet is recycled even when grace or god mode blocks its damage; NuckBullet
			// objects are not recycled.
			Hit(DamageOnHit, other.gameObject);

			if (other.CompareTag("EnemyBullet"))
			{
				other.gameObject.Recycle();
			}
		}
		else if (other.CompareTag("Enemy"))
		{
			Hit(DamageOnHit, other.gameObject);
		}
	}

	public void ShieldFound()
	{
		// Both counts go up by one, so a partly filled last shield stays partial, e.g. 1.5/2
		// becomes 2.5/3.
		healthIndicator.SetBool("lowhealth", false);

		//update
		totalShields++;
		currentShields++;

		BuildShields();
		RefreshShields();
	}

	public bool HeartFound(float amount)
	{
		healthIndicator.SetBool("lowhealth", false);
		if (CurrentHealth != TotalHealth)
		{
			// Clamped to the total, e.g. 2.5 of 3 plus 1 gives 3; a false result means health was
			// already full. The heart icons are updated only when RefreshHearts is called.
			CurrentHealth += amount;
			if (CurrentHealth > TotalHealth)
			{
				CurrentHealth = TotalHealth;
			}
			return true;
		}
		return false;
	}

	public void HeartContainerFound(float amount)
	{
		// Removing the old placeholder first lets a new one be added after the rebuilt hearts.
		// CurrentHealth is unchanged, so the new heart shows as empty.
		Destroy(NewHeartPlaceholder);

		//update
		TotalHealth += amount;

		BuildHearts();
		RefreshHearts();

		//add heart placeholder
		GameObject heart = GameObject.Instantiate(heartPrefab);
		heart.GetComponent<Image>().enabled = false;
		heart.transform.SetParent(heartsContainer.transform);
		heart.transform.localScale = Vector2.one;
		NewHeartPlaceholder = heart;
	}

	public Vector2 GetHeartMovePosition()
	{
		// Targets the first heart that is not full. With full whole-number health, the index
		// equals HeartList.Count, so call this only when health is below the total.
		return Camera.main.ViewportToWorldPoint(HeartList[Mathf.FloorToInt(CurrentHealth)].transform.position);
	}

	public Vector2 GetHeartContainerMovePosition()
	{
		return Camera.main.ViewportToWorldPoint(NewHeartPlaceholder.transform.position);
	}

	public Vector2 GetShieldMovePosition()
	{
		// With every shield slot full, the target is the hidden placeholder where a new shield
		// would appear; otherwise it is the partly filled shield.
		if (currentShields == totalShields)
		{
			return Camera.main.ViewportToWorldPoint(NewShieldPlaceholder.transform.position);
		}
		return Camera.main.ViewportToWorldPoint(ShieldList[Mathf.FloorToInt(currentShields)].transform.position);
	}

	public void BuildShields()
	{
		Destroy(NewShieldPlaceholder);

		for (int i = 0; i < ShieldList.Count; i++)
		{
			// ShieldList holds the child Image, so its parent (the instantiated prefab) is the
			// object destroyed.
			Destroy(ShieldList[i].transform.parent.gameObject);
		}
		ShieldList.Clear();

		// The float bound rounds up, e.g. totalShields 2.5 builds 3 icons.
		for (int i = 0; i < totalShields; i++)
		{
			GameObject shield = GameObject.Instantiate(shieldPrefab);
			shield.transform.SetParent(shieldsContainer.transform);
			Image image = shield.transform.GetChild(0).GetComponent<Image>();
			image.fillAmount = 1;
			ShieldList.Add(image);
			shield.transform.localScale = Vector3.one;
		}

		//add shield placeholder
		GameObject shieldPlaceholder = GameObject.Instantiate(shieldPrefab);
		shieldPlaceholder.GetComponent<Image>().enabled = false;
		shieldPlaceholder.transform.SetParent(shieldsContainer.transform);
		shieldPlaceholder.transform.localScale = Vector2.one;
		NewShieldPlaceholder = shieldPlaceholder;
	}

	private void BuildHearts()
	{
		for (int i = 0; i < HeartList.Count; i++)
		{
			Destroy(HeartList[i].gameObject);
		}
		HeartList.Clear();

		// Every heart starts full; RefreshHearts sets the real fills afterwards. The heart
		// placeholder is not rebuilt here, which is why the conversions move it back to the end.
		for (int i = 0; i < TotalHealth; i++)
		{
			GameObject heart = GameObject.Instantiate(heartPrefab);
			heart.transform.SetParent(heartsContainer.transform);
			GrayImage grayImage = heart.GetComponent<GrayImage>();
			grayImage.fill = 1;
			HeartList.Add(grayImage);
			heart.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// The conversion is skipped entirely when the current hearts cannot pay for it and leave the
	/// hero some health.
	/// </summary>
	public void ConvertHeartsToShields(float hearts, float shields)
	{
		if (CurrentHealth <= hearts)
		{
			return;
		}

		// Example: total 4, current 3, converting 1 heart into 2 shields leaves 2/3 hearts and
		// adds 2 to both shield counts.
		CurrentHealth -= hearts;
		TotalHealth -= hearts;

		totalShields += shields;
		currentShields += shields;

		BuildHearts();
		BuildShields();
		RefreshHearts();
		RefreshShields();
		NewHeartPlaceholder.transform.SetAsLastSibling();
	}

	public void ConvertShieldsToHearts(float shields, float hearts)
	{
		// Only whole payment is accepted; e.g. 1.5 shields cannot pay for 2.
		if (currentShields < shields)
		{
			return;
		}

		currentShields -= shields;
		totalShields -= shields;

		CurrentHealth += hearts;
		TotalHealth += hearts;

		BuildHearts();
		BuildShields();
		RefreshHearts();
		RefreshShields();
		NewHeartPlaceholder.transform.SetAsLastSibling();
	}

	public override void Hit(float damage)
	{
		// Passes no collider, so OnHitItem effects receive null.
		Hit(damage, null);
	}

	public IEnumerator StartGraceBlinking()
	{
		float start = Time.time;
		Color invisibleColor = new Color(1f, 1f, 1f, 0f);
		Color visibleColor = new Color(1f, 1f, 1f, 1f);

		// Toggles alpha every 0.04 s until graceTime has passed or the hero is dead, then leaves
		// both sprites visible.
		while (Time.time < start + graceTime && !IsDead)
		{
			HeroController.Instance.spriteRenderer.color = invisibleColor;
			HeroController.Instance.HeroShoot.muzzleSprite.color = invisibleColor;
			yield return new WaitForSeconds(0.04f);
			HeroController.Instance.spriteRenderer.color = visibleColor;
			HeroController.Instance.HeroShoot.muzzleSprite.color = visibleColor;
			yield return new WaitForSeconds(0.04f);
		}

		HeroController.Instance.spriteRenderer.color = visibleColor;
		HeroController.Instance.HeroShoot.muzzleSprite.color = visibleColor;
	}

	void BlinkOut()
	{
		// The oncomplete callbacks chain BlinkOut → BlinkOutComplete → BlinkIn → BlinkInComplete,
		// which starts BlinkOut again while the grace window lasts.
		iTween.FadeTo(HeroController.Instance.spriteRenderer.gameObject, iTween.Hash("name", "BlinkOut", "alpha", 0.3f, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", "BlinkOutComplete", "oncompletetarget", gameObject));
		iTween.FadeTo(HeroController.Instance.HeroShoot.muzzleSprite.gameObject, iTween.Hash("alpha", 0.3f, "time", 0.2f, "easetype", iTween.EaseType.linear));
	}

	void BlinkIn()
	{
		iTween.FadeTo(HeroController.Instance.spriteRenderer.gameObject, iTween.Hash("name", "BlinkIn", "alpha", 1f, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", "BlinkInComplete", "oncompletetarget", gameObject));
		iTween.FadeTo(HeroController.Instance.HeroShoot.muzzleSprite.gameObject, iTween.Hash("alpha", 1f, "time", 0.2f, "easetype", iTween.EaseType.linear));
	}

	void BlinkOutComplete()
	{
		BlinkIn();
	}

	void BlinkInComplete()
	{
		if (Time.time < nextDamage)
		{
			BlinkOut();
		}
	}


	public void Hit(float damage, GameObject other)
	{
		if (isGodMode || HeroController.Instance.IsIndestructable)
		{
			return;
		}

		// Combo reset and the new grace window come only after both guards, so blocked hits leave
		// the combo intact.
		if (Time.time < nextDamage)
		{
			return;
		}

		GameController.Instance.CurrentCombo = 0;
		GameController.Instance.comboTxt.text = "0X";
		GameController.Instance.comboTxt.enabled = false;
		GameController.Instance.comboLabelTxt.enabled = false;

		//graceblinking
		nextDamage = Time.time + graceTime;
		StartCoroutine(StartGraceBlinking());

		float restDamage = damage;

		if (!IsDead)
		{
			if (onHitKeys != null && onHitKeys.Length > 0 && Random.Range(0f, 1f) <= 0.25f)
			{
				HeroController.Instance.ShowSpeechBubble(I18N.Instance.Get(onHitKeys[Random.Range(0, onHitKeys.Length)]), 0f, 3f, false);
			}

			HeroController.Instance.HitSwitch();

			//screenshake
			GameController.Instance.ScreenShake.StartShake(0.1f, 0.6f);

			//check for shields
			if (currentShields > 0)
			{
				healthIndicator.SetTrigger("hit");

				// Shields absorb first. Example: shields 1.5, damage 1 gives rest −0.5 (clamped to
				// 0), 0.5 shields left and 1 slot. Damage 2 gives rest 0.5 and clears all shields.
				restDamage = damage - currentShields;
				currentShields -= damage;

				if (currentShields < 0)
				{
					currentShields = 0;
					totalShields = 0;
				}
				else
				{
					// Slots shrink to the rounded-up remainder, so a damaged slot is lost rather
					// than emptied.
					totalShields = Mathf.CeilToInt(currentShields);
				}

				BuildShields();
				RefreshShields();

				if (restDamage < 0)
				{
					restDamage = 0;
				}
			}
			//substract real health
			if (restDamage > 0)
			{
				CurrentHealth -= restDamage;
				if (CurrentHealth < 0)
				{
					CurrentHealth = 0;
				}

				if (CurrentHealth <= 0)
				{
					//Check ResurrectItem
					bool resurrection = false;
					// Uses the first ResurrectItem that reports it can resurrect. It is kept for
					// the later animation callbacks.
					for (int i = 0; i < HeroController.Instance.PassiveItems.Count; i++)
					{
						if (HeroController.Instance.PassiveItems[i] is ResurrectItem)
						{
							resurrection = ((ResurrectItem)HeroController.Instance.PassiveItems[i]).ResurrectPossible();
							if (resurrection)
							{
								itemForResurrection = ((ResurrectItem)HeroController.Instance.PassiveItems[i]);
								break;
							}
						}
					}

					//Hide Wingmen
					for (int i = 0; i < HeroController.Instance.WingmanList.Count; i++)
					{
						// Wingmen are hidden for both a real and a fake death; Revive shows them
						// again.
						HeroController.Instance.WingmanList[i].gameObject.SetActive(false);
					}

					//Die!
					if (!resurrection)
					{
						Die(EffectType.Default);
					}
					else
					{
						FakeDeath();
					}
				}
				else
				{
					// Health at or below half a heart switches to the low-health state instead of
					// the plain hit trigger.
					if (CurrentHealth <= 0.5f)
					{
						healthIndicator.SetBool("lowhealth", true);
					}
					else
					{
						healthIndicator.SetTrigger("hit");
					}
				}
				RefreshHearts();
			}


			//OnHit-Effects
			if (!IsDead)
			{
				for (int i = 0; i < HeroController.Instance.PassiveItems.Count; i++)
				{
					if (HeroController.Instance.PassiveItems[i] is OnHitItem)
					{
						((OnHitItem)HeroController.Instance.PassiveItems[i]).OnHit(other);
					}
				}
			}
		}
	}

    public void RefreshShields()
	{
		int index = (int)currentShields;
		float restfillAmount = currentShields - index;
		//reset all full shields
		for (int i = 0; i < index; i++)
		{
			ShieldList[i].fillAmount = 1;
		}
		//reset current shield if not full
		if (currentShields != totalShields)
		{
			ShieldList[index].fillAmount = restfillAmount;
		}
		//remove lose shields
		int delta = (int)(ShieldList.Count - totalShields);
		if (delta > 0)
		{
			for (int i = index; i < ShieldList.Count; i++)
			{
				Destroy(ShieldList[i].transform.parent.gameObject);
			}
			ShieldList.RemoveRange(index, delta);
		}
	}

	public void RefreshHearts()
	{
		// Example: current 1.5, total 3 gives heart 0 full, heart 1 at 0.5 and heart 2 empty. At
		// full health every heart below index is set full.
		int index = Mathf.FloorToInt(CurrentHealth);

		float restfillAmount = CurrentHealth - index;
		//reset all full hearts
		for (int i = 0; i < index; i++)
		{
			HeartList[i].fill = 1;
		}
		if (CurrentHealth != TotalHealth)
		{
			HeartList[index].fill = restfillAmount;
			if (TotalHealth >= index + 1)
			{
				for (int i = index + 1; i < TotalHealth; i++)
				{
					HeartList[i].fill = 0;
				}
			}
		}
	}

	public void FakeDeath()
	{
		HeroController.Instance.shadow.SetActive(false);
		FakeDead = true;
		// Calls the base Die directly, skipping this class's override and HeroController.Die, so
		// the run is not ended.
		base.Die(EffectType.Default);
		healthIndicator.SetBool("lowhealth", false);

		HeroController.Instance.HeroAnimator.SetDie();
	}

	public override void Die(EffectType effect)
	{
		FakeDead = false;
		HeroController.Instance.Die();
		base.Die(effect);

		gloriole.SetActive(false);
		healthIndicator.SetBool("lowhealth", false);
	}

	public IEnumerator StartGameOverLayOver()
	{
		// Switches the game phase, fills the death panel with a random death scene's text
		// (upper-cased) and image, and gives the restart button focus.
		GameController.Instance.CurrentGamePhase = GamePhase.DeathScene;
		deathSceneGO.SetActive(true);

		var details = DeathSceneUtil.GetDeathScene();

		var deathScene = deathSceneGO.GetComponent<DeathScene>();
		deathScene.SetScoreTexts();

		deathScene.text.text = details.Text.ToUpper();
		deathScene.image.sprite = details.Image;
		deathScene.restartBtn.Select();

		yield return null;
	}

	public void Revive(float _totalHearts, float _currentHearts, float _shields)
	{
		// Values are overwritten, not clamped, so the caller must pass a consistent total and
		// current.
		HeroController.Instance.IsIndestructable = true;
		HeroController.Instance.shadow.SetActive(true);
		IsDead = false;
		FakeDead = false;
		TotalHealth = _totalHearts;
		CurrentHealth = _currentHearts;
		totalShields = _shields;
		currentShields = _shields;
		BuildHearts();
		BuildShields();
		RefreshShields();
		RefreshHearts();

		//reset placeholders
		Destroy(NewHeartPlaceholder);
		Destroy(NewShieldPlaceholder);

		//add heart placeholder
		GameObject heart = GameObject.Instantiate(heartPrefab);
		heart.GetComponent<Image>().enabled = false;
		heart.transform.SetParent(heartsContainer.transform);
		heart.transform.localScale = Vector2.one;
		NewHeartPlaceholder = heart;

		//add shield placeholder
		GameObject shieldPlaceholder = GameObject.Instantiate(shieldPrefab);
		shieldPlaceholder.GetComponent<Image>().enabled = false;
		shieldPlaceholder.transform.SetParent(shieldsContainer.transform);
		shieldPlaceholder.transform.localScale = Vector2.one;
		NewShieldPlaceholder = shieldPlaceholder;

		HeroController.Instance.HeroAnimator.SetIdle();

		//Enable Wingmen
		for (int i = 0; i < HeroController.Instance.WingmanList.Count; i++)
		{
			HeroController.Instance.WingmanList[i].gameObject.SetActive(true);
		}

		HeroController.Instance.IsIndestructable = false;
		//graceblinking
		StartCoroutine(DoReviveGraceBlinking());
	}

	private IEnumerator DoReviveGraceBlinking()
	{
		// Runs two grace windows back to back, giving about twice graceTime of protection after
		// revival.
		nextDamage = Time.time + graceTime;
		StartCoroutine(StartGraceBlinking());
		yield return new WaitForSeconds(graceTime);
		nextDamage = Time.time + graceTime;
		StartCoroutine(StartGraceBlinking());
	}

	public void FakeDeathAnimationDone()
	{
		// Both callbacks need itemForResurrection, which only a fake death in Hit sets.
		itemForResurrection.DyingDone();
	}

	public void ResurrectDone()
	{
		itemForResurrection.ResurrectDone();
	}
}
