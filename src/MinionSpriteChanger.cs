/*
 * Plays sprite-frame animations for a minion. initialize loads walk, die and hit frames from
 * GameController's sprite map by name prefix, and a pointer selects which array LateUpdate draws
 * from. Other code switches the pointer through the set...Animation methods and picks frames with
 * changeImage. When the die animation reaches its fourth frame, the minion is left as a tilted
 * corpse and animation stops until setWalkAnimation restarts it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MinionSpriteChanger : HitIndicatorBase {

	public EnemyController enemyController;
	public SpriteRenderer spriteRenderer;
	public string imagePrefix;
	private Sprite[] animationPointer;
	public Sprite[] walk;
	public Sprite[] die;
	private Sprite[] hit;
	private Sprite[] attack;

	private Sprite[] bossIntroSprite = new Sprite[1];
	private Animator animator;

	private int currentNumber = 0;
	private float timeCounter;

	public bool isInitalized=false;
	public bool IsBoss = false;
	

	/// <summary>
	/// Null leaves the renderer untouched and yields white; unknown names paint it white.
	/// </summary>
	Color SetColour(string useColour) {
		if(useColour == null) {
			return Color.white;
		}
		Color colour;
		if(useColour == "orange") {
			colour = Commons.orange;
		} else if(useColour == "red") {
			colour = Commons.red;
		}else if(useColour == "green") {
			colour = Commons.green;
		}else if(useColour == "blue") {
			colour = Commons.blue;
		}else if(useColour == "pink") {
			colour = Commons.pink;
		}else {
			colour = Color.white;
		}
		spriteRenderer.color = colour;
		return colour;
	}
	

	private void Awake() {
		animator= gameObject.GetComponent<Animator>();
	}

	/// <summary>
	/// Looks up prefix1 to prefix5 in order and skips missing keys, so each array holds up to five
	/// frames.
	/// </summary>
	private Sprite[] Filter(string prefix) {
		List<Sprite> filteredList = new List<Sprite>();
		for (int i=0;i<5;i++) {
			if (GameController.Instance.allMinionPngsMap.ContainsKey(prefix + (i+1)))
				filteredList.Add (GameController.Instance.allMinionPngsMap[prefix + (i+1)]);
		}
		return filteredList.ToArray();
	}

	public void initialize(string imagePrefix, bool IsBoss, string colour, int introImageIndex) {
		this.IsBoss = IsBoss;

		walk = Filter(imagePrefix + "-walk_");
		die = Filter(imagePrefix + "-die_");
		hit = Filter(imagePrefix + "-hit_");
		// Attack reuses the walk frames.
		attack = Filter(imagePrefix + "-walk_");
		if (IsBoss) {
			bossIntroSprite[0] = Resources.Load <Sprite>("Graphics/UI/TauntScene/EnemyStand/" + imagePrefix);
			animationPointer = bossIntroSprite;
		}
		

		animationPointer = walk;

		// With no walk frames the changer stays inactive and LateUpdate draws nothing.
		if (walk.Length >0) isInitalized = true;
		init (spriteRenderer, SetColour(colour));
	}


	void Start () {
	}

	void Update () {
		if (isInitalized ) {
			timeCounter -= Time.deltaTime;
			// When the timer runs out, a hit animation falls back to walking, while die and walk
			// keep playing.
			if (timeCounter < 0 ) {
				if (animationPointer == die) {
					return;
				} else if (animationPointer == hit ) {
					animationPointer = walk;
				}else if (animationPointer == walk) {
					return;
				}else if (animationPointer == attack) {
				}
			}
		}
	}

	private void LateUpdate() {
		// The frame index is clamped to the array's last entry. Attack always shows frame 2, so
		// walk needs at least three frames, and the boss intro shows its single frame.
		if (isInitalized && animationPointer!=null) {
			// play the current image of the animation
			if(currentNumber >= animationPointer.Length)
				currentNumber = animationPointer.Length-1;

			if (animationPointer == attack) 
				currentNumber = 2;

			if (animationPointer == bossIntroSprite)
				currentNumber = 0;

			spriteRenderer.sprite = animationPointer[currentNumber];

			

			if (animationPointer == die) {

			}
			// This needs at least four die frames; with fewer, the clamp keeps currentNumber below
			// 3 and this never runs. The integer Random.Range gives a tilt of -15 to 14 degrees.
			if (animationPointer == die && currentNumber == 3) {
				if (!IsBoss)
					transform.Rotate(0,0,UnityEngine.Random.Range(-15,15));
                spriteRenderer.sortingLayerName = "DeadEnemies";
				isInitalized = false;
				animator.enabled = false;
			}
		}
	}

	public void changeImage(int number) {
		if (isInitalized)
			currentNumber = number;
	}

	/// <summary>
	/// Re-enables drawing and the Animator after a death and restores upright rotation.
	/// </summary>
	public void setWalkAnimation() {
		animationPointer = walk;
		isInitalized = true;
		animator.enabled = true;
		transform.rotation = Quaternion.identity;
        FlipSortingOrder();
	}

	public void setHitAnimation() {
		StartCoroutine (whiteSprite());
		StartCoroutine (FlipSortingOrder(enemyController));
	}
	public void setDieAnimation() {
		animationPointer = die;
		timeCounter = 10f;
	}

	public void setAttackAnimation() {
		animationPointer = attack;
		timeCounter = 0.1f;
	}

	public void setBossIntroAnimation(){
		animationPointer = bossIntroSprite;
		timeCounter = 0.1f;
	}

}
