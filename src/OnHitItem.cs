/*
 * Passive item base whose subclasses receive the other GameObject of a hit.
 */
using UnityEngine;

public abstract class OnHitItem : PassiveItem {

	public abstract void OnHit (GameObject other);

}
