// Scene 1, the game, and the prefabs that Resources.Load and the scene's prefab fields reach.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	/// <summary>
	/// Builds the game scene and the prefab assets it refers to. This covers the camera, event
	/// system, services, the GameController with its bullet manager, backgrounds, enemy prefabs,
	/// overlays, canvas UI, death screen and hero. Create stores each built object directly in
	/// controller fields, and it calls DeathScene before Hero because the hero's health takes the
	/// death screen object. Each Fill call comes after the explicit assignments, so it only blanks
	/// references still unset. Enemy builds the shared explosion, lightning, impact and
	/// critical-hit prefabs once into static fields and reuses them for every enemy type.
	/// </summary>
	public static class GameScene
	{
		/// <summary>The enemy prefab names, as the level files' type attributes give them.</summary>
		public static readonly string[] EnemyTypes = { "MinionBase", "BigDrone", "MiniDrone", "RoboCube", "Boss" };

		public static void Create()
		{
			// Uses the menu's camera helper, so both scenes get the same tag, size and position.
			var cam = MenuScene.Camera("Main Camera");
			var events = Obj("EventSystem").AddComponent<EventSystem>();
			Obj("HttpService").AddComponent<HttpService>();
			var sfx = Obj("SoundEffectsHandler");
			// The handler plays through the AudioSource on its own object.
			sfx.AddComponent<SoundEffectsHandler>().audioSource = sfx.AddComponent<AudioSource>();

			var gcGO = Obj("GameController");
			var gc = gcGO.AddComponent<GameController>();
			var bullets = gcGO.AddComponent<Pixelnest.BulletML.BulletManagerScript>();
			// The bank has a single entry labelled "bullet", backed by its own EnemyBullet prefab.
			// This is separate from the one each enemy type gets as fireBallPrefab.
			bullets.bulletBank = new[] { new Pixelnest.BulletML.BulletBankEntry { label = "bullet", prefab = EnemyBullet() } };
			gc.eventSystem = events;
			gc.gameCamera = cam;
			// Mixers makes a new mixer with three groups for this scene only; the menu builds its
			// own set.
			MenuScene.Mixers(out gc.masterMixerGroup, out gc.musicMixerGroup, out gc.sfxMixerGroup);
			var music = Obj("BGMusicHandler");
			gc.bgMusicHandler = music.AddComponent<BGMusicHandler>();
			gc.bgMusicHandler.audioSource = music.AddComponent<AudioSource>();

			// Backgrounds: two room containers, each with a tile plane.
			gc.bgContainer = Obj("bgContainer").transform;
			gc.bgContainer1 = Obj("bgContainer1").transform;
			var tiles = Obj("TileGenerator").AddComponent<TileGenerator>();
			// The three design names pair index by index with the three colours.
			tiles.tileDesigns = new[] { "tiles_concrete", "tiles_grass", "tiles_metal" };
			tiles.tileColors = new[] { Color.white, Color.white, Color.white };
			// The grid is 7 by 10 tiles, each of size 1.
			tiles.size_x = 7; tiles.size_y = 10; tiles.tileSize = 1f; tiles.tileResolution = 16;
			// Each room container gets its own plane with a mesh filter, renderer and collider.
			tiles.plane = Plane("plane", gc.bgContainer);
			tiles.plane1 = Plane("plane1", gc.bgContainer1);
			gc.backgrounds = new[] { Sprite.Create(new Texture2D(1, 1) { name = "background" }, new Rect(0, 0, 1, 1), Vector2.zero) };
			gc.backgroundSpriteRenderer = Obj("background").AddComponent<SpriteRenderer>();

			// ConvertAll keeps the order, so enemyPrefabs[i] is the prefab named EnemyTypes[i].
			// The first call also builds the shared effect prefabs.
			gc.enemyPrefabs = Array.ConvertAll(EnemyTypes, Enemy);

			var overlay = Obj("NextLevelOverlay");
			// The overlay sits at y 4.2 with a 2 by 1 trigger box, and it starts inactive once its
			// loading sprite child exists.
			overlay.transform.position = new Vector3(0, 4.2f, 0);
			gc.nextLevelOverlay = overlay.AddComponent<NextLevelOverlay>();
			Trigger(overlay.AddComponent<BoxCollider2D>(), 2f, 1f);
			gc.nextLevelOverlay.loading = Obj("loading", overlay.transform).AddComponent<SpriteRenderer>();
			overlay.SetActive(false);

			var canvas = Obj("Canvas", null, true);
			gc.rampageContainer = Obj("rampageContainer", canvas.transform, true);
			Add<Text>("rampageTxt", gc.rampageContainer.transform);
			// The action given here switches off the object it receives. The same pattern is used
			// for the unicorn bubble and the item pickup timer.
			AnimationEvents.AddAction(gc.rampageContainer.AddComponent<Animator>(), "enter", 2f, go => go.SetActive(false));
			gc.unicornBubbleContainer = Obj("unicornBubbleContainer", canvas.transform, true);
			gc.unicornBubbleAnim = gc.unicornBubbleContainer.AddComponent<Animator>();
			AnimationEvents.AddAction(gc.unicornBubbleAnim, "hide", 0.3f, go => go.SetActive(false));
			gc.unicornBubble = Obj("unicornBubble", gc.unicornBubbleContainer.transform, true);
			gc.unicornBubbleTxt = Add<Text>("unicornBubbleTxt", gc.unicornBubble.transform);
			// The bubble container starts inactive after its children are built.
			gc.unicornBubbleContainer.SetActive(false);
			gc.itemIdInput = Add<InputField>("itemIdInput", canvas.transform);
			// This button's listener is the controller's SpawnItem; the button itself is not kept
			// in any field.
			Button("spawnItemBtn", canvas.transform, gc.SpawnItem);
			gc.highScoreTxt = Add<Text>("highScoreTxt", canvas.transform);
			gc.comboTxt = Add<Text>("comboTxt", canvas.transform);
			gc.comboLabelTxt = Add<Text>("comboLabelTxt", canvas.transform);
			gc.pauseBtn = Button("pauseBtn", canvas.transform, gc.OnPauseBtnClicked);
			gc.pauseBtn.gameObject.AddComponent<PauseBtnController>();
			gc.pauseBtnAnim = gc.pauseBtn.gameObject.AddComponent<Animator>();
			// The TauntScene variant of the shared taunt prefab. The test bench uses the same
			// builder with another type.
			gc.tauntScenePrefab = TauntScenePrefab<TauntScene>();

			var pauseOverlay = Obj("pauseOverlay", canvas.transform, true);
			gc.pauseOverlay = pauseOverlay;
			Button("exitBtn", pauseOverlay.transform, gc.ExitBtnClicked);
			var pause = Obj("pauseScene", pauseOverlay.transform, true).AddComponent<PauseSceneController>();
			gc.pauseSceneController = pause;
			pause.itemsContainer = Obj("pauseItems", pause.transform, true).transform;
			pause.resumeBtn = Button("resumeBtn", pause.transform, gc.ResumeBtnClicked);
			// Pause item entries are cloned from this prefab; each has an icon child and a text
			// child.
			pause.itemEntryPrefab = Prefab("PauseItemEntry", go => { go.AddComponent<RectTransform>(); Add<Image>("icon", go.transform); Add<Text>("text", go.transform); });
			pauseOverlay.SetActive(false);

			// DeathScene must run first, because Hero hands its object to HeroHealth.
			var death = DeathScene(canvas.transform);
			Hero(canvas.transform, death);
			// Depth 1 also fills the game's own components that Fill creates for the controller,
			// one level down.
			Fill(gc, 1);
		}

		/// <summary>
		/// A world object, not UI, holding the mesh parts a tile plane needs.
		/// </summary>
		static Transform Plane(string name, Transform parent)
		{
			var p = Obj(name, parent);
			p.AddComponent<MeshFilter>();
			p.AddComponent<MeshRenderer>();
			p.AddComponent<MeshCollider>();
			return p.transform;
		}

		/// <summary>
		/// Builds the death screen under the canvas and returns its object inactive. Its buttons
		/// call methods on the DeathScene component itself.
		/// </summary>
		static GameObject DeathScene(Transform canvas)
		{
			var go = Obj("DeathScene", canvas, true);
			var death = go.AddComponent<DeathScene>();
			death.restartBtn = Button("restartBtn", go.transform, death.TryAgain);
			death.quitBtn = Button("quitBtn", go.transform, death.GoHome);
			death.scoreStatus = Obj("scoreStatus", go.transform, true);
			death.scoreError = Obj("scoreError", go.transform, true);
			// The error box shows "!" beside a retry button that calls ScoreRetrySend.
			Add<Text>("scoreErrorTxt", death.scoreError.transform).text = "!";
			Button("retryBtn", death.scoreError.transform, death.ScoreRetrySend);
			death.scoreStatus.SetActive(false);
			death.scoreError.SetActive(false);
			// Depth 0 blanks the remaining references without filling those blanks in turn.
			Fill(death, 0);
			go.SetActive(false);
			return go;
		}

		/// <summary>
		/// Builds the hero and its HUD. It is tagged "Player", placed at y -3, and given a 0.4 by
		/// 0.6 trigger with a kinematic body.
		/// </summary>
		static void Hero(Transform canvas, GameObject death)
		{
			var hero = Obj("Hero");
			hero.tag = "Player";
			hero.transform.position = new Vector3(0, -3, 0);
			Trigger(hero.AddComponent<BoxCollider2D>(), 0.4f, 0.6f);
			hero.AddComponent<Rigidbody2D>().isKinematic = true;
			var ctrl = hero.AddComponent<HeroController>();
			var shoot = hero.AddComponent<HeroShoot>();
			var loot = hero.AddComponent<HeroLoot>();
			var health = hero.AddComponent<HeroHealth>();
			// One AudioSource on the hero is shared by the controller, the shooting component and
			// the loot component.
			ctrl.audioSource = shoot.audioSource = loot.audioSource = hero.AddComponent<AudioSource>();
			ctrl.heroHealth = health;

			// The sprite child carries the renderer, the animator and HeroDie. The die and
			// resurrect clip entries are attached to this animator, not to the hero root.
			var body = Obj("HeroSprite", hero.transform);
			ctrl.spriteRenderer = body.AddComponent<SpriteRenderer>();
			ctrl.heroAnim = body.AddComponent<Animator>();
			body.AddComponent<HeroDie>();
			AnimationEvents.Add(ctrl.heroAnim, "die", 1.5f, "HandleDeathScene");
			AnimationEvents.Add(ctrl.heroAnim, "resurrect", 1f, "ResurrectDone");
			// The resurrect clip gets three entries, at 0.1, 0.7 and 1.
			AnimationEvents.Add(ctrl.heroAnim, "resurrect", 0.1f, "ShowUnicornSpeechBubble");
			AnimationEvents.Add(ctrl.heroAnim, "resurrect", 0.7f, "HideUnicornSpeechBubble");

			var hud = Obj("HUD", canvas, true);
			ctrl.passiveItemsContainer = Obj("passiveItemsContainer", hud.transform, true);
			ctrl.passiveItemPrefab = Prefab("PassiveItemIcon", go => { go.AddComponent<RectTransform>(); go.AddComponent<Image>(); });
			ctrl.activeItemGreyUI = Add<Image>("activeItemGreyUI", hud.transform);
			ctrl.activeItemUI = Add<Image>("activeItemUI", hud.transform);
			ctrl.activeItemTriggerContainer = Obj("activeItemTriggerContainer", hud.transform, true);
			ctrl.activeItemTriggerContainer.AddComponent<ActiveItemTrigger>();
			AnimationEvents.Add(ctrl.activeItemTriggerContainer.AddComponent<Animator>(), "show", 1f, "DisableMe");
			ctrl.activeItemTriggerImage = Add<Image>("activeItemTriggerImage", ctrl.activeItemTriggerContainer.transform);
			// Speech bubbles are cloned from this prefab; its text child sits under a
			// ContentSizeFitter.
			ctrl.heroSpeechBubble = Prefab("HeroSpeechBubble", go =>
			{
				go.AddComponent<RectTransform>();
				go.AddComponent<ContentSizeFitter>();
				AnimationEvents.Add(go.AddComponent<Animator>(), "hide", 0.3f, "DisableMe");
				go.AddComponent<HeroSpeechBubbleController>();
				Add<Text>("text", go.transform);
			});

			shoot.lazerSpawn = Obj("lazerSpawn", hero.transform).transform;
			// Shots spawn 0.4 above the hero's origin.
			shoot.lazerSpawn.localPosition = new Vector3(0, 0.4f, 0);
			var muzzle = Obj("muzzle", hero.transform);
			shoot.muzzleSprite = muzzle.AddComponent<SpriteRenderer>();
			shoot.muzzleAnim = muzzle.AddComponent<Animator>();
			muzzle.AddComponent<HeroMuzzle>();
			AnimationEvents.Add(shoot.muzzleAnim, "shoot", 0.1f, "HideMuzzle");
			// Seven bullet levels share one shape. Only level 4 adds a Rocket beside its
			// Projectile.
			shoot.defaultBulletLevel0 = Bullet("BulletLevel0", false);
			shoot.defaultBulletLevel1 = Bullet("BulletLevel1", false);
			shoot.defaultBulletLevel2 = Bullet("BulletLevel2", false);
			shoot.defaultBulletLevel3 = Bullet("BulletLevel3", false);
			shoot.defaultBulletLevel4 = Bullet("BulletLevel4", true);
			shoot.defaultBulletLevel5 = Bullet("BulletLevel5", false);
			shoot.defaultBulletLevel6 = Bullet("BulletLevel6", false);
			// The laser starts as the same prefab asset as bullet level 0, not a copy.
			shoot.lazerPrefab = shoot.defaultBulletLevel0;
			// Unlike level 4, this prefab carries Rocket without Projectile.
			shoot.rocketPrefab = Shot<Rocket>("Rocket", "HeroBullet", 0.2f);
			// The shell has a dynamic Rigidbody2D and no collider, so it falls under physics
			// instead of being moved as a trigger.
			shoot.shellPrefab = Prefab("Shell", go =>
			{
				go.AddComponent<SpriteRenderer>();
				go.AddComponent<Rigidbody2D>();
				go.AddComponent<ShellController>();
			});

			health.deathSceneGO = death;
			health.graceTime = 1f;
			health.onHitKeys = new[] { "hero.hit.1", "hero.hit.2" };
			health.heartsContainer = Obj("heartsContainer", hud.transform, true);
			health.shieldsContainer = Obj("shieldsContainer", hud.transform, true);
			health.healthIndicator = Obj("healthIndicator", hud.transform, true).AddComponent<Animator>();
			health.heartPrefab = Prefab("Heart", go =>
			{
				go.AddComponent<RectTransform>();
				go.AddComponent<Image>();
				// In Heart, GrayImage's fillImage is the "fill" child; the shield icon's fill
				// child is not assigned to anything.
				go.AddComponent<GrayImage>().fillImage = Add<Image>("fill", go.transform);
			});
			health.shieldPrefab = Prefab("ShieldIcon", go =>
			{
				go.AddComponent<RectTransform>();
				go.AddComponent<Image>();
				Add<Image>("fill", go.transform);
			});

			loot.itemPickupGoodPrefab = Prefab("ItemPickup", go =>
			{
				go.AddComponent<RectTransform>();
				var pickup = go.AddComponent<ItemPickup>();
				AnimationEvents.Add(go.AddComponent<Animator>(), "start", 2f, "PoolPickupScene");
				pickup.itemIcon = Add<Image>("itemIcon", go.transform);
				pickup.itemName = Add<Text>("itemName", go.transform);
				pickup.itemText = Add<Text>("itemText", go.transform);
			});
			// The pickup timer lives on the HUD with a progress image child, and it starts hidden.
			loot.itemPickupTimerAnim = Obj("itemPickupTimer", hud.transform, true).AddComponent<Animator>();
			loot.itemPickupProgress = Add<Image>("itemPickupProgress", loot.itemPickupTimerAnim.transform);
			AnimationEvents.AddAction(loot.itemPickupTimerAnim, "Hide", 0.2f, go => go.SetActive(false));
			loot.itemPickupTimerAnim.gameObject.SetActive(false);

			// The hero's controller, shooting and health components are filled at depth 0; the
			// loot component is not filled.
			Fill(ctrl, 0);
			Fill(shoot, 0);
			Fill(health, 0);
		}

		/// <summary>
		/// Each call makes a new hero bullet prefab tagged "HeroBullet" with height 0.2. When
		/// rocket is true, it also gets a Rocket.
		/// </summary>
		static GameObject Bullet(string name, bool rocket)
		{
			return Shot<Projectile>(name, "HeroBullet", 0.2f, go => { if (rocket) go.AddComponent<Rocket>(); });
		}

		/// <summary>
		/// Each call makes a new prefab, so every caller gets its own enemy bullet asset.
		/// </summary>
		static GameObject EnemyBullet()
		{
			return Shot<Projectile>("EnemyBullet", "EnemyBullet", 0.1f);
		}

		/// <summary>
		/// A static cache built on the first Enemy call. A later Create reuses the same prefabs
		/// because the null check then fails.
		/// </summary>
		static GameObject explosion, lightning, impact, critical;

		static GameObject Explosion(string name, bool isLightning)
		{
			return Prefab(name, go =>
			{
				go.AddComponent<SpriteRenderer>();
				// The particle system runs for 0.5.
				go.AddComponent<ParticleSystem>().duration = 0.5f;
				var e = go.AddComponent<EnemyExplosion>();
				e.lightningExplosion = isLightning;
				e.spriteRenderer = go.GetComponent<SpriteRenderer>();
				// This entry alone passes an extra value, 5, with its method name.
				AnimationEvents.Add(go.AddComponent<Animator>(), "explode", 0.4f, "changeImage", 5);
			});
		}

		/// <summary>An enemy prefab: the components EnemyController gets on its own object, a sprite
		/// child with MinionSpriteChanger, and blank parts for the rest.</summary>
		static GameObject Enemy(string type)
		{
			// Building the effects lazily here lets every enemy type below point at the same four
			// assets.
			if (explosion == null)
			{
				explosion = Explosion("Explosion", false);
				lightning = Explosion("LightningExplosion", true);
				impact = Prefab("Impact", go => { go.AddComponent<SpriteRenderer>(); AnimationEvents.Add(go.AddComponent<Animator>(), "enter", 0.2f, "PoolMe"); go.AddComponent<SelfPooler>(); });
				critical = Prefab("CriticalHitText", go => { go.AddComponent<RectTransform>(); Add<Text>("text", go.transform); AnimationEvents.Add(go.AddComponent<Animator>(), "enter", 0.6f, "PoolMe"); go.AddComponent<SelfPooler>(); });
			}
			return Prefab(type, go =>
			{
				go.tag = "Enemy";
				Trigger(go.AddComponent<BoxCollider2D>(), 0.6f, 0.6f);
				go.AddComponent<Rigidbody2D>().isKinematic = true;
				var anim = go.AddComponent<Animator>();
				AnimationEvents.Add(anim, "die", 0.5f, "Explode");
				// Each enemy carries a BulletSourceScript, next to the GameController's bullet
				// manager.
				go.AddComponent<Pixelnest.BulletML.BulletSourceScript>();
				var audio = go.AddComponent<AudioSource>();
				var enemy = go.AddComponent<EnemyController>();
				enemy.enemyAnim = anim;
				enemy.audioSource = audio;
				enemy.defaultDeathAnimation = true;
				var sprite = Obj("sprite", go.transform);
				enemy.spriteRenderer = sprite.AddComponent<SpriteRenderer>();
				sprite.AddComponent<Animator>();
				var changer = sprite.AddComponent<MinionSpriteChanger>();
				changer.enemyController = enemy;
				changer.spriteRenderer = enemy.spriteRenderer;
				enemy.minionSpriteChanger = changer;
				// The health bar image sits inside a UI container child, so it gets a
				// RectTransform on a world object.
				enemy.healthBar = Add<Image>("healthBar", Obj("healthBarContainer", go.transform, true).transform);
				enemy.speechBubbleContainer = Obj("speechBubbleContainer", go.transform, true);
				enemy.speechBubbleContainer.AddComponent<ContentSizeFitter>();
				enemy.speechBubbleTxt = Add<Text>("speechBubbleTxt", enemy.speechBubbleContainer.transform);
				enemy.speechBubbleContainer.SetActive(false);
				enemy.defaultExplosionEffect = explosion;
				enemy.lightningExplosion = lightning;
				enemy.impactEffect = impact;
				enemy.criticalHitText = critical;
				// Each enemy type gets its own EnemyRocket prefab. It has a dynamic body with
				// gravityScale 0 rather than a kinematic one, and it reuses the shared explosion
				// and impact prefabs.
				enemy.enemyRocketPrefab = Prefab("EnemyRocket", r =>
				{
					r.tag = "EnemyBullet";
					Trigger(r.AddComponent<BoxCollider2D>(), 0.1f, 0.2f);
					r.AddComponent<Rigidbody2D>().gravityScale = 0;
					var rocket = r.AddComponent<EnemyRocket>();
					rocket.spriteRenderer = r.AddComponent<SpriteRenderer>();
					rocket.explosionPrefab = explosion;
					rocket.impactPrefab = impact;
				});
				// A fresh enemy bullet prefab per type, separate from the bullet manager's.
				enemy.fireBallPrefab = EnemyBullet();
				var lazer = enemy.nuckLazerController = Obj("nuckLazer", go.transform).AddComponent<NuckLazerController>();
				lazer.energyBulletPrefab = Shot<NuckBulletController>("NuckBullet", "EnemyBullet", 0.1f);
				// Fill must run before the next line, because energyBall is only assigned by Fill
				// here; otherwise AddComponent would hit a null reference.
				Fill(lazer, 0);
				lazer.energyBall.AddComponent<SpriteRenderer>();
				lazer.gameObject.SetActive(false);
				// Fill must also come before lazerStartAnimator is used below, since that field is
				// only set by this call.
				Fill(enemy, 0);
				// The laser's charge-up clip ends in its "shoot" state.
				enemy.lazerStartAnimator.gameObject.SetActive(false);
				// The action plays the "shoot" state on the Animator of the object it receives.
				AnimationEvents.AddAction(enemy.lazerStartAnimator, "enter", 0.5f, g => g.GetComponent<Animator>().Play("shoot"));
			});
		}

		/// <summary>The taunt dialogue prefab, for the game (TauntScene) and the test bench (TauntSceneTest).</summary>
		public static GameObject TauntScenePrefab<T>() where T : MonoBehaviour
		{
			return Prefab("TauntScene", go =>
			{
				go.AddComponent<RectTransform>();
				var scene = go.AddComponent<T>();
				var continueBtn = Add<Button>("continueBtn", go.transform);
				// Binds the button to a method named StartLevelPlaying on T by name.
				// Delegate.CreateDelegate throws if T has no such method matching UnityAction.
				continueBtn.onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), scene, "StartLevelPlaying"));
				var taunt = scene as TauntScene;
				// Only a TauntScene gets continueBtn assigned directly; other types rely on Fill
				// for their fields.
				if (taunt != null) taunt.continueBtn = continueBtn;
				Fill(scene, 0);
			});
		}
	}
}
