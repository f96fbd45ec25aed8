/*
 * Drives a laser beam's visuals. SpawnLazer shows the beam, glow and bullet container, stretches
 * them to length and fills the container with NuckBulletController bullets that scroll down it.
 * While IsActive, Update jitters the widths and flickers the alpha. Deactivate recycles the
 * bullets, resets the energy ball sprite and hides the beam again. Activate only sets the flag, so
 * the beam becomes visible only after SpawnLazer.
 */
using UnityEngine;

public class NuckLazerController :  MonoBehaviour {

	[Header("Links")]
	public SpriteRenderer       lazerSprite;
	public SpriteRenderer       lazerGlow;
	public SpriteRenderer       lazerLight1;
	public SpriteRenderer       lazerLight2;

	public GameObject			energyBall;
	public Animator				energyBallAnim;

	public Transform			bulletsContainer;

	[Header("Prefab")]
	public GameObject			energyBulletPrefab;

	public Sprite				defaultStartSprite;

	public bool		            IsActive{ get; set; }
	public float                Damage { get; set; }

	float                       nextDamage;
	float                       nextLazerAnimation;
	float                       nextBlink;
	
	float                     	damageRate = 0.25f;
	float						lazerAnimationRate = 0.03f;
	float                     	blinkRate = 0.01f;
	Vector2                   	startScale;


	bool up = true;
	bool isStopping;

	void Awake () {
		startScale = transform.localScale;
	}

	public void Activate(){
		IsActive = true;
	}

	public void Deactivate(){
		IsActive = false;
		// Bullets are collected before the container is hidden, because GetComponentsInChildren
		// skips inactive children by default.
		ClearBullets ();
		energyBall.GetComponent<SpriteRenderer>().sprite = defaultStartSprite;
		lazerSprite.gameObject.SetActive (false);
		lazerGlow.gameObject.SetActive (false);
		bulletsContainer.gameObject.SetActive (false);
	}

	void ClearBullets() {
		foreach ( var b in bulletsContainer.GetComponentsInChildren<NuckBulletController>()) {
			b.Recycle<NuckBulletController>();
		}
	}

	public void SpawnLazer() {
		lazerSprite.gameObject.SetActive (true);
        lazerGlow.gameObject.SetActive (true);
		bulletsContainer.gameObject.SetActive (true);

		lazerSprite.transform.localScale = new Vector2 (1, 468.1f);
		lazerGlow.transform.localScale = new Vector2 (1, 233.33f);

		PreFillBullets();
	}

	/// <summary>
	/// Adds one bullet at the container origin, linked back to this controller.
	/// </summary>
	public void CreateNewBullet() {
		GameObject newBullet = energyBulletPrefab.Spawn();
		newBullet.transform.SetParent (bulletsContainer);
		newBullet.transform.localScale = Vector2.one;
		newBullet.transform.localPosition = new Vector2 (0 ,0);
		newBullet.GetComponent<NuckBulletController>().LazerController = this;
	}

	public void PreFillBullets() {
		int initBullets = 1;
		// This is the vertical distance from the container down to the bottom screen edge. For 3.0
		// units, fillBullets is floor(3.0/0.4) = 7, and the inclusive loop spawns 8 bullets at
		// local y 0, -0.2 and so on down to -1.4.
		float yDifference = Vector2.Distance(bulletsContainer.position, new Vector2 (bulletsContainer.position.x,-GameController.MaximumScreen.y));
		int fillBullets = Mathf.FloorToInt(yDifference/0.4f);
		for (int i=0; i<=fillBullets; i++) {
			GameObject newBullet = energyBulletPrefab.Spawn();
			newBullet.transform.SetParent (bulletsContainer);
			newBullet.transform.localScale = Vector2.one;
			newBullet.transform.localPosition = new Vector2 (0,-(i*0.2f));
			newBullet.GetComponent<NuckBulletController>().LazerController = this;
		}
	}


	void Update () {
		if (IsActive) {
			// One random factor from 0.9 to 1.1 widens the beam, ball and bullets together so they
			// pulse in step; heights are kept.
			float a = UnityEngine.Random.Range (0.9f, 1.1f);

			lazerSprite.transform.localScale = new Vector2(a,lazerSprite.transform.localScale.y);
			energyBall.transform.localScale = new Vector2(a, energyBall.transform.localScale.y);
			bulletsContainer.transform.localScale =  new Vector2 (a, bulletsContainer.transform.localScale.y) ;
			nextLazerAnimation = Time.time + lazerAnimationRate;

			// blinkRate is 0.01 s, so below 100 frames per second this runs every frame. Glow
			// alpha ranges from 0.8 to 1, and the lights from 3/255 to 7/255.
			if (Time.time > nextBlink) {
				lazerGlow.color = new Color (lazerGlow.color.r, lazerGlow.color.g, lazerGlow.color.b, UnityEngine.Random.Range (0.8f, 1f));
				lazerLight1.color = new Color (lazerLight1.color.r, lazerLight1.color.g, lazerLight1.color.b, UnityEngine.Random.Range (3f/255f, 7f/255f));
				lazerLight2.color = new Color (lazerLight2.color.r, lazerLight2.color.g, lazerLight2.color.b, UnityEngine.Random.Range (3f/255f, 7f/255f));
				nextBlink = Time.time + blinkRate;
			}
		}
	}

	void OnTriggerStay2D(Collider2D other) {
		if (other.CompareTag("Player")){		
		}
	}

}
