/*
 * Animates an enlarged card away and removes it. HideMe shrinks it to zero scale while moving it
 * back to StartPosition over 0.5 s, and iTween then calls MoveCardDetailsComplete, which destroys
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardDetailsController : MonoBehaviour
{
    public Image cardImage;
    public Text cardText;
    public RectTransform cardTemplate;

	public CardUIController Parent { get; set; }
	public Vector3 StartPosition { get; set; }

    public void HideMe()
    {
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(0, 0, 0), "time", 0.5f));
        iTween.MoveTo(this.gameObject, iTween.Hash("position", this.StartPosition, "time", 0.5f, "oncomplete", "MoveCardDetailsComplete"));
    }

	void MoveCardDetailsComplete()
	{
        GameObject.Destroy(this.gameObject);
	}

	public void HideDetails()
	{
		// Parent must already be set here, and its Button is selected before the menu hides the
		// details.
		this.Parent.GetComponent<Button>().Select();
		this.Parent.menuController.HideCardDetails();
	}
}
