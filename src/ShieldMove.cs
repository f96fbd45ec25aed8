/*
 * Flies a looted shield to the hero's shield position with iTween. It then credits the shield,
 * removes it from GameController's DroppedRefills and destroys it.
 */
using UnityEngine;

public class ShieldMove : MonoBehaviour {
	#region Variables
	[Header ("Links")]
	public SpriteRenderer shadowSprite;
	private Vector3 moveTo;
	#endregion

	#region Properties
	public bool Looted { get; private set; }
	#endregion

	public bool ShieldLooted () {
		if (!Looted) {
			transform.SetParent (null);
			this.shadowSprite.enabled = false;
			moveTo = new Vector3 (
				HeroController.Instance.HeroHealth.GetShieldMovePosition ().x,
				HeroController.Instance.HeroHealth.GetShieldMovePosition ().y, 0);
			Looted = true;
			iTween.MoveTo(gameObject, iTween.Hash ("speed", 5f, "position", moveTo, "oncomplete", "MoveComplete"));
		}
		// Returns false on every call, including the first loot.
		return false;
	}

	/// <summary>
	/// Invoked by iTween through the "oncomplete" name.
	/// </summary>
	public void MoveComplete () {
		HeroController.Instance.HeroHealth.ShieldFound ();
		GameController.Instance.DroppedRefills.Remove (this.gameObject);
		Destroy (gameObject);
	}
}
