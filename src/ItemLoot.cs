/*
 * Loot object exposing its sprite renderer; DestroyMe removes the whole GameObject.
 */
using UnityEngine;

public class ItemLoot : MonoBehaviour {
	public SpriteRenderer itemSprite;

	public void DestroyMe () {
		Destroy (gameObject);
	}
}
