/*
 * Passive item base whose subclasses implement the argument-free OnDeath hook.
 */
using UnityEngine;

public abstract class PreventDeathItem : PassiveItem {

	public abstract void OnDeath ();

}
