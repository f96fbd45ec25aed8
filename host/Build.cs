// The host's scene-building helpers: what the Unity editor's scene and prefab files held.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Headless;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Builds game objects, components, buttons and prefab assets in code. UI components get a
	/// RectTransform, and buttons get their click listener. Prefab runs its builder inside
	/// Engine.Build and hands the result to Engine.Prefab; Shot adds a tagged trigger box, a
	/// kinematic body, a sprite and a behaviour to such a prefab. Fill reads a component's
	/// serialized fields by reflection and calls Blank for each unset object reference. Blank makes
	/// a matching blank object, component, sprite or prefab, and for components from outside the
	/// engine's assembly it calls Fill again with one less depth, so the chain ends.
	/// </summary>
	public static class Build
	{
		/// <summary>A new object, under parent when given; UI objects get a RectTransform.</summary>
		public static GameObject Obj(string name, Transform parent = null, bool ui = false)
		{
			var go = new GameObject(name);
			// In Unity, adding a RectTransform replaces the object's plain Transform, so this is
			// done before parenting and before any other component.
			if (ui) go.AddComponent<RectTransform>();
			// Passing false keeps the new object's local position, rotation and scale instead of
			// its world values.
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		public static T Add<T>(string name, Transform parent = null) where T : Component
		{
			// A type counts as UI when it derives from Graphic or Selectable. For example,
			// Add<Text> gets a RectTransform and Add<SpriteRenderer> does not.
			bool ui = typeof(Graphic).IsAssignableFrom(typeof(T)) || typeof(Selectable).IsAssignableFrom(typeof(T));
			return Obj(name, parent, ui).AddComponent<T>();
		}

		/// <summary>A prefab asset: built in code, never awake, only cloned.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			GameObject go = null;
			// go is assigned only inside the callback. Engine.Prefab reads it after Engine.Build
			// returns, so the builder must already have run on the new object by then.
			Engine.Build(() => { go = new GameObject(name); build(go); });
			return Engine.Prefab(go);
		}

		public static Button Button(string name, Transform parent, UnityAction onClick)
		{
			var b = Add<Button>(name, parent);
			// With a null onClick the button is created with no listener.
			if (onClick != null) b.onClick.AddListener(onClick);
			return b;
		}

		/// <summary>
		/// Same as the non-generic overload, but for Button subclasses, so callers get the derived
		/// type back without a cast.
		/// </summary>
		public static T Button<T>(string name, Transform parent, UnityAction onClick) where T : Button
		{
			var b = Add<T>(name, parent);
			if (onClick != null) b.onClick.AddListener(onClick);
			return b;
		}

		/// <summary>A shot: a tagged trigger box 0.1 wide with a kinematic body, a sprite and its
		/// behaviour T (and whatever else it needs).</summary>
		public static GameObject Shot<T>(string name, string tag, float height, Action<GameObject> more = null) where T : Component
		{
			return Prefab(name, go =>
			{
				go.tag = tag;
				Trigger(go.AddComponent<BoxCollider2D>(), 0.1f, height);
				go.AddComponent<Rigidbody2D>().isKinematic = true;
				go.AddComponent<SpriteRenderer>();
				go.AddComponent<T>();
				// more runs after the standard components are added, so it can read them or add
				// extras, as Bullet does with Rocket.
				if (more != null) more(go);
			});
		}

		/// <summary>
		/// Any Collider2D becomes a trigger. Only a BoxCollider2D takes the w by h size; other
		/// shapes keep their own.
		/// </summary>
		public static void Trigger(Collider2D c, float w, float h)
		{
			c.isTrigger = true;
			var box = c as BoxCollider2D;
			if (box != null) box.size = new Vector2(w, h);
		}

		/// <summary>
		/// Maps abstract field types to a concrete component that Blank can add. An abstract type
		/// missing from this map gets no blank.
		/// </summary>
		static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
		{
			{ typeof(Collider2D), typeof(BoxCollider2D) }, { typeof(Renderer), typeof(SpriteRenderer) },
			{ typeof(Graphic), typeof(Image) }, { typeof(Selectable), typeof(Button) },
		};

		/// <summary>Gives every unset serialized object reference of c (and of what it creates, down to
		/// depth) a blank object of its type. Fields named *Prefab get a blank prefab asset.</summary>
		public static void Fill(Component c, int depth = 2)
		{
			// Walks from the component's type up its base chain and stops at the first engine
			// type, so fields of engine base classes are never touched. DeclaredOnly reads each
			// field only at the level that declares it.
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Only public fields and those marked SerializeField are considered, matching
					// what Unity serializes.
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.IsNotSerialized) continue;
					object v = f.GetValue(c);
					if (f.FieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						// Arrays of object references are only ever made empty when null. Existing
						// arrays and their elements are left as they are.
						if (v == null) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
						continue;
					}
					// Non-object fields and references already set are skipped. Going through
					// Unity's Object comparison means a destroyed object also counts as unset.
					if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || (v as UnityEngine.Object) != null) continue;
					// When Blank returns null the field stays unset.
					var made = Blank(f.FieldType, f.Name, c.transform, depth);
					if (made != null) f.SetValue(c, made);
				}
		}

		/// <summary>
		/// depth limits recursion. Fill(c, 2) fills c, Blank at depth 2 fills the new component at
		/// depth 1, that one's blanks are filled at depth 0, and Blank at depth 0 fills nothing
		/// further.
		/// </summary>
		static UnityEngine.Object Blank(Type type, string name, Transform parent, int depth)
		{
			if (type == typeof(GameObject))
			{
				// A GameObject field whose name contains "prefab" in any case, such as
				// bulletPrefab, gets a prefab asset with RectTransform, Image and SpriteRenderer,
				// so it can serve either UI or world use. Other GameObject fields get a UI child
				// of the component's object.
				if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) return Prefab(name, g => { g.AddComponent<RectTransform>(); g.AddComponent<Image>(); g.AddComponent<SpriteRenderer>(); });
				return Obj(name, parent, true);
			}
			if (type == typeof(Transform) || type == typeof(RectTransform)) return Obj(name, parent, true).transform;
			if (typeof(Component).IsAssignableFrom(type))
			{
				Type ct;
				// An abstract type not in concrete returns null here, so the field is left unset.
				if (type.IsAbstract && !concrete.TryGetValue(type, out ct)) return null;
				ct = type.IsAbstract ? concrete[type] : type;
				var go = Obj(name, parent, typeof(Graphic).IsAssignableFrom(ct) || typeof(Selectable).IsAssignableFrom(ct));
				var comp = go.AddComponent(ct);
				// Engine components are never filled; only the game's own components recurse, and
				// only while depth is above zero.
				if (depth > 0 && ct.Assembly != typeof(GameObject).Assembly) Fill(comp, depth - 1);
				return comp;
			}
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
			// Other object types are built only if they have a public parameterless constructor;
			// anything else yields null.
			if (type.GetConstructor(Type.EmptyTypes) != null) { var o = (UnityEngine.Object)Activator.CreateInstance(type); o.name = name; return o; }
			return null;
		}
	}
}
