/*
 * Spawns pooled hero clones while the timed item is active and recycles them when it stops. For
 * that time, clones also use the passive items.
 */
using UnityEngine;

/// <summary>
/// For its duration, clones fly and shoot beside the hero and also carry the passive items.
/// </summary>
public class CloneItem : TimedItem {
	[Header ("Prefabs")]
	public GameObject clonePrefab;

	public int clones = 2;

	public override void Prepare () {
		// Pools two clones ahead of time with the default count.
		ObjectPoolExtensions.CreatePool (clonePrefab, clones);
	}

	public override void TriggerUltimate () {
		base.TriggerUltimate ();
		HeroController hero = HeroController.Instance;
		for (int i = 0; i < clones; i++) {
			GameObject cloneGO = clonePrefab.Spawn (hero.transform.position, Quaternion.identity);
			HeroCloneController clone = cloneGO.GetComponent<HeroCloneController> ();
			// Indices continue from the hero's current list: with no clones yet, two clones get
			// indices 1 and 2.
			clone.CloneIndex = hero.CloneList.Count + 1;
			clone.Init ();
			hero.CloneList.Add (clone);
		}
		hero.ClonesDoPassiveItems = true;
	}

	public override void StopItem () {
		base.StopItem ();
		HeroController hero = HeroController.Instance;
		foreach (HeroCloneController clone in hero.CloneList) {
			clone.gameObject.Recycle ();
		}
		hero.CloneList.Clear ();
		hero.ClonesDoPassiveItems = false;
	}

	public override void Clear () {
		base.Clear ();
		// Clearing while active stops the item first, so its clones are recycled and the hero's
		// clone list is emptied.
		if (isActive) {
			StopItem ();
		}
	}
}
