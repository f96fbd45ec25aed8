/*
 * Displays one collected card and opens an enlarged copy of it on demand. Setting CardView fills
 * in the name, count and sprite, and shows extra stack layers according to FoundCount.
 * ShowCardDetails opens the details through DoShowCardDetails, or hides the open ones when
 * menuController refuses. While the details object is tweened in, iTween calls MoveCardDetails and
 * MoveCardDetailsComplete on this component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CardUIController : MonoBehaviour
{
    [Header("Prefabs")]
    public GameObject cardDetailsPrefab;

    [Header("Links")]
    public GameObject stack2;
    public GameObject stack3;
    public Image cardImage;
    public Text  cardText;
    public Text  cardCount;
    public MenuScreenController menuController;

	public Transform CardDetailsPanel { get; set; }

    RectTransform cardDetailsRect;

	public CardView CardView
	{
		set
		{
			// A FoundCount of 1 hides both extra layers and the count badge, and 2 shows one
			// layer. Any other value, including 0, shows both layers.
			if (value.FoundCount == 1)
			{
				stack2.SetActive(false);
				stack3.SetActive(false);
				cardCount.transform.parent.gameObject.SetActive(false);
			}
			else if (value.FoundCount == 2)
			{
				stack2.SetActive(true);
				stack3.SetActive(false);
			} 
			else
			{
				stack2.SetActive(true);
				stack3.SetActive(true);
			}
					
			cardText.text = value.Name.ToUpper();
			cardCount.text = value.FoundCount + "";
            cardImage.sprite = Resources.Load<Sprite>("Graphics/Cards/" + value.ID);
		}
	}

	public void ShowCardDetails()
	{
		if(this.menuController.IsCardDetailsShowable())
		{
			StartCoroutine(DoShowCardDetails());
		}
        else
		{
			this.menuController.HideCardDetails();
		}
	}

	IEnumerator DoShowCardDetails()
	{
		GameObject cardDetailsGO = (GameObject)Instantiate(cardDetailsPrefab, this.transform.position, Quaternion.identity);
		this.cardDetailsRect = cardDetailsGO.GetComponent<RectTransform>();
		cardDetailsGO.transform.SetParent(this.CardDetailsPanel);
		cardDetailsGO.transform.localScale = new Vector2(3, 3);

		var detailsController = cardDetailsGO.GetComponent<CardDetailsController>();
		detailsController.Parent = this;
		this.menuController.CurrentCardDetails = detailsController;
		detailsController.StartPosition = this.transform.position;

		detailsController.cardImage.sprite = this.cardImage.sprite;
		detailsController.cardText.text = this.cardText.text;

        // The target sits 1.5 template heights above the panel anchor; for example, a
        // 200-unit-tall template gives y = 300.
        Vector2 moveToPosition = new Vector2(0, detailsController.cardTemplate.sizeDelta.y * 1.5f);


		// The object starts from zero scale so that the ScaleTo below grows it to its final 3x
		// size over 0.5 s.
		cardDetailsGO.transform.localScale = new Vector2(0, 0);

		this.menuController.FadeInCardDetails();

		iTween.ScaleTo(cardDetailsGO, iTween.Hash("scale", new Vector3(3, 3, 0), "time", 0.5f));
		// The position tween runs on this card's GameObject, so iTween sends its onupdate and
		// oncomplete messages here rather than to the details object.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", cardDetailsGO.GetComponent<RectTransform>().anchoredPosition, "to", moveToPosition, "time", 0.5f, "onupdate", "MoveCardDetails", "oncomplete", "MoveCardDetailsComplete"));

		cardDetailsGO.GetComponent<Button>().Select();

		yield return null;
	}

	void MoveCardDetails(Vector2 moveTo)
	{
		this.cardDetailsRect.anchoredPosition = moveTo;
	}
	
	void MoveCardDetailsComplete()
	{
		CardDetailsPanel.GetComponent<Button>().enabled = true;
		CardDetailsPanel.GetComponent<Image>().enabled = true;
	}

    public void OnSelected()
    {
        this.transform.localScale = new Vector2(1.2f, 1.2f);
    }

    public void OnDeselected()
    {
        this.transform.localScale = new Vector2(1f, 1f);
    }
}
