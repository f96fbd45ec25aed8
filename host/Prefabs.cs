// The prefabs that the game loads through Resources.Load, registered by path, and the tool scenes.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	/// <summary>
	/// Builds every prefab the game loads by path and the two tool scenes, entirely in code.
	/// Register stores one builder lambda per Resources path. Pickup, Item and Passive each wrap
	/// the one below, so a passive item gets the pickup parts, then the item parts, then its own
	/// component.
	/// </summary>
	public static class Prefabs
	{
		/// <summary>The item prefabs: one per concrete item class, named as the item data says.</summary>
		public static readonly string[] ActiveItems = { "Bouncing", "Clone" };
		/// <summary>
		/// The passive item names that Register puts under Items/Passive; the ShotModifier prefabs
		/// are registered separately and are not in this list.
		/// </summary>
		public static readonly string[] PassiveItems = { "Revenge", "ChainLightning", "Shrapnel", "ExtraLife" };

		public static void Register()
		{
			// Each entry stores a lambda rather than a built object, so a prefab is built only
			// when its lambda is called.
			var r = Resources.Prefabs;
			r["Items/Active/Bouncing"] = () => Item("Bouncing", go =>
			{
				var item = go.AddComponent<BouncingProjectiles>();
				// The chained assignment gives all four bullet slots the same prefab object.
				item.bullet1Prefab = item.bullet2Prefab = item.bullet3Prefab = item.bullet4Prefab = Shot<Projectile>("BouncingBullet", "HeroBullet", 0.2f);
			});
			r["Items/Active/Clone"] = () => Item("Clone", go => go.AddComponent<CloneItem>().clonePrefab = Prefab("HeroClone", c =>
			{
				var clone = c.AddComponent<HeroCloneController>();
				clone.spriteRenderer = Obj("sprite", c.transform).AddComponent<SpriteRenderer>();
				clone.lazerSpawn = Obj("lazerSpawn", c.transform).transform;
			}));
			r["Items/Passive/Revenge"] = () => Passive("Revenge", go => go.AddComponent<RevengeItem>().seekingBulletPrefab = Shot<SeekingProjectile>("SeekingBullet", "HeroBullet", 0.2f));
			r["Items/Passive/ChainLightning"] = () => Passive("ChainLightning", go => go.AddComponent<ChainLightningItem>().chainBulletPrefab = Shot<ChainSeekingProjectile>("ChainBullet", "HeroBullet", 0.2f));
			r["Items/Passive/Shrapnel"] = () => Passive("Shrapnel", go => go.AddComponent<ShrapnelItem>().shooterPrefab = Prefab("Shooter", s =>
			{
				s.AddComponent<ShootingProjectile>().bulletPrefab = Shot<Projectile>("ShrapnelBullet", "HeroBullet", 0.2f);
			}));
			r["Items/Passive/ExtraLife"] = () => Passive("ExtraLife", go => go.AddComponent<ExtraLifeItem>());
			// The loop registers seven paths, ShotModifier1 to ShotModifier7, and every one of
			// them builds the same prefab named ShotModifier.
			for (int i = 1; i <= 7; i++) r["Items/ShotModifier/ShotModifier" + i] = () => Passive("ShotModifier", go => go.AddComponent<ShotModifier>());
			r["Items/Heart"] = () => Pickup("Heart", go => go.AddComponent<HeartMove>().healAmount = 1f);
			r["Items/HalfHeart"] = () => Pickup("HalfHeart", go => go.AddComponent<HeartMove>().healAmount = 0.5f);
			r["Items/HeartContainer"] = () => Pickup("HeartContainer", go => go.AddComponent<HeartContainerMove>());
			r["Items/Shield"] = () => Pickup("Shield", go => go.AddComponent<ShieldMove>());
			r["Items/Card"] = () => Pickup("Card", go =>
			{
				var card = go.AddComponent<CardController>();
				// This has to run before the front and back children are added: at this point the
				// only child SpriteRenderer is the "sprite" one that Pickup created.
				card.cardImage = go.GetComponentInChildren<SpriteRenderer>();
				card.cardFront = Obj("front", go.transform).AddComponent<SpriteRenderer>();
				card.cardBack = Obj("back", go.transform).AddComponent<SpriteRenderer>();
				var anim = Obj("anim", go.transform);
				card.cardAnim = anim.AddComponent<Animator>();
				anim.AddComponent<CardAnimationHandler>();
				AnimationEvents.Add(card.cardAnim, "loot", 1f, "DestroyMe");
				card.cardTextCanvas = Obj("canvas", go.transform, true).AddComponent<Canvas>();
				card.cardText = Add<Text>("text", card.cardTextCanvas.transform);
			});
			r["LevelEditor/Enemy"] = () => Prefab("Enemy", go => { go.AddComponent<SpriteRenderer>(); go.AddComponent<EnemyEditorObject>(); });
			r["LevelEditor/WayPoint"] = () => Prefab("WayPoint", go => { go.AddComponent<SpriteRenderer>(); go.AddComponent<RouteEntry>(); });
		}

		/// <summary>A dropped pickup: a trigger collider, a body at rest (an enemy's drop tosses it), an
		/// Animator and a sprite child.</summary>
		static GameObject Pickup(string tag, Action<GameObject> build)
		{
			return Prefab(tag, go =>
			{
				// The pickup's tag is also its name in Prefab and the name of its placeholder
				// texture; Item passes "Item" for every item prefab.
				go.tag = tag;
				Trigger(go.AddComponent<BoxCollider2D>(), 0.4f, 0.4f);
				go.AddComponent<Rigidbody2D>().isKinematic = true;
				go.AddComponent<Animator>();
				Obj("sprite", go.transform).AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(1, 1) { name = tag }, new Rect(0, 0, 1, 1), Vector2.zero);
				// build runs after the shared parts, so item code can already find the sprite
				// child, the collider and the Animator.
				build(go);
				// Fill runs last, so it also reaches every MonoBehaviour that build added.
				foreach (var c in go.GetComponents<MonoBehaviour>()) Fill(c, 0);
			});
		}

		static GameObject Item(string name, Action<GameObject> build)
		{
			return Pickup("Item", go =>
			{
				// All items share the tag "Item", so this name is what tells one item prefab from
				// another.
				go.name = name;
				go.AddComponent<ItemPickupHint>().hintKeys = new[] { "hint.item.1", "hint.item.2" };
				build(go);
			});
		}

		static GameObject Passive(string name, Action<GameObject> build)
		{
			// PassiveItemMove is added after the item's own component, and after the hint added in
			// Item.
			return Item(name, go => { build(go); go.AddComponent<PassiveItemMove>(); });
		}

		/// <summary>
		/// Builder for scene index 2, registered in Runner.Start.
		/// </summary>
		public static void LevelEditor()
		{
			MenuScene.Camera("Main Camera");
			Obj("LevelEditor").AddComponent<LevelEditorObject>();
		}

		/// <summary>
		/// Builder for scene index 3; it sets the controller up to use the "Biker" enemy in
		/// English.
		/// </summary>
		public static void TauntSceneTest()
		{
			MenuScene.Camera("Main Camera");
			Obj("EventSystem").AddComponent<EventSystem>();
			var ctrl = Obj("TauntSceneTestController").AddComponent<TauntSceneTestController>();
			ctrl.enemy = "Biker";
			ctrl.language = "en";
			ctrl.tauntScenePrefab = GameScene.TauntScenePrefab<TauntSceneTest>();
		}
	}
}
