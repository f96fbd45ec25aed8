/*
 * Homing rocket that steers toward the hero while it is still closer to its launch point than the
 * hero is, then flies straight and is recycled once off screen. Init must run at launch to reset
 * the turn rate and record the start position. FixedUpdate then rotates the rocket and drives the
 * Rigidbody2D along its up axis each step. Touching the player or losing all health ends in
 * Explode, and hero bullets deal damage and leave an impact sprite attached to the rocket.
 */
using UnityEngine;
using System;

public class EnemyRocket : Healthable {
	[Header("Prefabs")]
	public GameObject		explosionPrefab;
	public GameObject		impactPrefab;
	float					turn			= 4.0f;
	float					lastTurn		;
	Rigidbody2D				rocketRigidbody;
	public SpriteRenderer	spriteRenderer;
	Transform				heroTransform;
	public float			MissileSpeed		{get;set;}
	bool					chaseHero		;
	Vector2					startPosition	;
    Vector2					impactOffset	= new Vector2(0,0) ;

	void Awake() {
		rocketRigidbody= GetComponent<Rigidbody2D>();
		heroTransform= HeroController.Instance.transform;
	}

	public override void Init (float totalHealth) {
		base.Init (totalHealth); 
		turn = 4.0f;
		lastTurn = 0.0f;
		chaseHero = true;
		startPosition = transform.position;
	}

	void FixedUpdate () {
		float startHeroDistance = Vector2.Distance(HeroController.Instance.transform.position, startPosition);
		float startMissileDistance = Vector2.Distance(transform.position, startPosition);
		// Once the rocket is farther from its start than the hero is, it has passed the hero, and
		// chasing stops until the next Init.
		if (startHeroDistance < startMissileDistance) chaseHero = false;

		if (chaseHero) {
			Quaternion qResult = Quaternion.LookRotation(transform.position-heroTransform.position, Vector3.forward);
			qResult.x = 0;
			qResult.y = 0 ;
			transform.rotation = Quaternion.Slerp(transform.rotation, qResult, Time.deltaTime * turn);
		} else if (GameController.IsOutOfScreen(transform.position)) {
			gameObject.Recycle();
		}
		rocketRigidbody.velocity = transform.up * MissileSpeed;


		// The turn rate grows quadratically. With a 0.02 s fixed step, lastTurn rises by 0.04 each
		// step, so turn goes 4.04, 4.12, 4.24 and passes the cap of 15 after about 23 steps,
		// sharpening the homing over roughly half a second.
		if (turn < 15) {
			lastTurn	+= Time.deltaTime * Time.deltaTime * 100 ;
			turn 		+= lastTurn  ;
		}
	}

	void Explode () {
		GameObject explosion= explosionPrefab.Spawn(transform.position, Quaternion.identity);
		explosion.GetComponent<Animator>().SetTrigger ("explode");
		gameObject.Recycle();
	}

	void OnTriggerEnter2D(Collider2D other) {
		if (other.CompareTag("Player")) {
			Explode ();
		} else if (other.CompareTag("HeroBullet")) {
		   	Damageable damageable = other.GetComponent<Damageable>();
			Hit (damageable.Damage);
            // The impact lands up to 0.1 units left of and below the rocket's centre, then is
            // parented to the rocket so it travels with it.
            impactOffset.x = transform.position.x - 0.1f + UnityEngine.Random.Range(0.0f, 0.1f);
            impactOffset.y = transform.position.y - 0.1f + UnityEngine.Random.Range(0.0f, 0.1f);
			GameObject impact= impactPrefab.Spawn(impactOffset, Quaternion.identity);
			impact.transform.SetParent(transform);
			impact.GetComponent<SpriteRenderer>().sortingLayerName = "Projectiles";
			// Indestructible bullets pass through and keep flying.
			if (!damageable.IsIndestructible) {
				other.gameObject.Recycle();
			}
		}
	}

	public override void Die (EffectType effectType) {
		base.Die (effectType);
		Explode();
	}

}
