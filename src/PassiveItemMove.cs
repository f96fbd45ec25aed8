/*
 * Animates a looted passive item into the hero's passive-item bar, then registers it.
 * PassiveItemLooted detaches the object, hides its shadow, animator and collider, and starts an
 * iTween move. iTween then calls MoveComplete by name. MoveComplete replaces the hidden
 * placeholder with a visible icon and adds the item to the hero's and the pause screen's lists. It
 * then parks the object and leaves a fresh hidden placeholder for the next item.
 */
using UnityEngine;

public class PassiveItemMove : MonoBehaviour {
	#region Variables
	[Header ("Links")]
	public SpriteRenderer shadowSprite;
	private Vector3 moveTo;
	#endregion

	#region Properties
	bool Looted { get; set; }
	#endregion

	public void PassiveItemLooted () {
		// The Looted flag makes repeat calls no-ops, and disabling the collider stops further
		// contacts.
		if (!Looted) {
			transform.SetParent (null);
			shadowSprite.enabled = false;
			GetComponent<Animator>().enabled = false;
			moveTo = new Vector3 (HeroController.Instance.GetPassiveItemMovePosition ().x, HeroController.Instance.GetPassiveItemMovePosition ().y, 0);
			Looted = true;
			GetComponent<Collider2D> ().enabled = false;
			iTween.MoveTo(gameObject, iTween.Hash ("speed", 5f, "position", moveTo, "oncomplete", "MoveComplete"));
		}
	}

	/// <summary>
	/// The name must match the "oncomplete" string given to iTween.
	/// </summary>
	public void MoveComplete () {
		Destroy (HeroController.Instance.NewPassiveItemPlaceHolder);
		PassiveItem passiveItem = GetComponent<PassiveItem> ();
		Sprite s = GetComponentInChildren<SpriteRenderer> ().sprite;
		GameObject iconGO = GameObject.Instantiate<GameObject> (HeroController.Instance.passiveItemPrefab);
		iconGO.GetComponent<UnityEngine.UI.Image> ().sprite = s;
		iconGO.transform.parent = HeroController.Instance.passiveItemsContainer.transform;
		iconGO.transform.localScale = Vector3.one;
		HeroController.Instance.PassiveItems.Add (passiveItem);
		GameController.Instance.pauseSceneController.AddPassiveItem (passiveItem.ItemConfig, s);
		// Moved away rather than destroyed, because its PassiveItem component is now held in
		// HeroController.PassiveItems.
		transform.position = new Vector3 (-100f, -100f);
		GameObject newPlaceHolder = GameObject.Instantiate<GameObject> (HeroController.Instance.passiveItemPrefab);
		newPlaceHolder.GetComponent<UnityEngine.UI.Image> ().enabled = false;
		newPlaceHolder.transform.SetParent (HeroController.Instance.passiveItemsContainer.transform);
		HeroController.Instance.NewPassiveItemPlaceHolder = newPlaceHolder;
		this.enabled = false;
	}
}
