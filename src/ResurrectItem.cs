/*
 * Passive item base for resurrection; subclasses answer ResurrectPossible and handle the dying and
 * resurrect callbacks, and Clear does nothing.
 */
using UnityEngine;

public abstract class ResurrectItem : PassiveItem {

	#region Variables
	#endregion

	public override void Clear () {
	}

	public abstract bool ResurrectPossible ();

	public abstract void DyingDone ();

	public abstract void ResurrectDone ();
}
