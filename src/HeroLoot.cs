/*
 * Handles everything the hero touches that can be picked up, dispatching on the collider tag.
 * Passive items and non-item pickups are looted on trigger enter. An active item is taken at once
 * if none is held; otherwise the hero must stay on it for 0.8 s while a progress bar fills, and
 * leaving cancels. Loot then updates popups, achievements, counters and the held-item UI, or
 * passes hearts, shields, heart containers and cards to their own components.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroLoot : MonoBehaviour
{
	public GameObject itemPickupGoodPrefab;
	public AudioSource audioSource;
	public AudioClip audioPickup;
	public Animator itemPickupTimerAnim;
	public Image itemPickupProgress;

	/// <summary>
	/// Set by Loot; while true, a still-showing pickup popup is recycled before a new one spawns.
	/// </summary>
	public bool IsLooting { get; set; }
	public bool ItemPickupStatus { get; private set; }

	private GameObject itemPickUpGO;
	private ItemPickup itemPickup;
	private ItemLoot itemLoot;

	private GameObject activeItemHovering;
	private float activeItemHoverTime;

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("Item"))
		{
			Item item = other.GetComponent<Item>();
			if (item is PassiveItem)
			{
				Loot(other, false);
			}
			else if (HeroController.Instance.LootedActiveItem != null)
			{
				itemPickupTimerAnim.gameObject.SetActive(true);
				activeItemHovering = other.gameObject;
                activeItemHoverTime = 0;
				itemPickupProgress.fillAmount = 0;
				Debug.Log("Trigger Show");
				ItemPickupStatus = true;
				itemPickupTimerAnim.SetTrigger("Show");
			}
		}
        else
        {
			Loot(other, false);
		}
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (other.CompareTag("Item"))
		{
			Item item = other.GetComponent<Item>();
			// Only the item whose timer is shown counts the hover time.
			if (item is ActiveItem && (other.gameObject == activeItemHovering || HeroController.Instance.LootedActiveItem == null))
			{
				activeItemHoverTime += Time.deltaTime;
				// Progress runs over 0.8 s, e.g. after 0.4 s the bar is half full.
				itemPickupProgress.fillAmount = activeItemHoverTime / 0.8f;

				// With no item held, the pickup happens on the first stay call, without waiting.
				if (activeItemHoverTime >= 0.8f || HeroController.Instance.LootedActiveItem == null)
				{
					ItemPickupStatus = false;
					itemPickupTimerAnim.SetTrigger("Hide");
					activeItemHoverTime = 0;
					Loot(other, false);
				}
			}
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (other.CompareTag("Item"))
		{
			Item item = other.GetComponent<Item>();
			if (item is ActiveItem && other.gameObject == activeItemHovering)
			{
				activeItemHovering = null;
				activeItemHoverTime = 0;
				// The timer is hidden only if it is still showing; a completed pickup already hid
				// it.
				if (ItemPickupStatus)
				{
					Debug.Log("Trigger Delete");
					ItemPickupStatus = false;
					itemPickupTimerAnim.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// All calls shown pass stay as false.
	/// </summary>
	private void Loot(Collider2D other, bool stay)
	{
		if (other.CompareTag("Item"))
		{

			audioSource.PlayOneShot(audioPickup);

			if (IsLooting && itemPickUpGO)
			{
				itemPickUpGO.Recycle();
			}
			IsLooting = true;

			Item item = other.GetComponent<Item>();
			Sprite sprite = other.GetComponentInChildren<SpriteRenderer>().sprite;

			// Only non-passive items get the pickup popup with icon, name and text.
			if (!(item is PassiveItem))
			{
				itemPickUpGO = itemPickupGoodPrefab.Spawn();
				itemPickUpGO.GetComponent<Animator>().SetTrigger("start");

				itemPickup = itemPickUpGO.GetComponent<ItemPickup>();
				itemPickup.itemIcon.sprite = sprite;
				itemPickup.itemName.text = item.ItemConfig.Name;
				itemPickup.itemText.text = item.ItemConfig.Text;
			}

			if (item)
			{
				item.Looted();
				StartCoroutine(GameController.Instance.HandleItemPickUpAchievement(item.ItemConfig.ID));
				GameController.Instance.DroppedItems.Remove(other.gameObject);

				ItemPickupHint hint = other.GetComponent<ItemPickupHint>();
				if(hint)
                {
					string text = hint.GetRandomPickUpText();
					if (text != null)
					{
						HeroController.Instance.ShowSpeechBubble(text, 0f, 5f, false);
					}
				}	

				if (item is PassiveItem)
				{
					// The loot movement and passive counter run only when stay is false.
					if (!stay)
					{
						other.GetComponent<PassiveItemMove>().PassiveItemLooted();
						GameController.Instance.PassiveCollected += 1;
                    }
				}
				else
				{
					if (HeroController.Instance.LootedActiveItem != null)
					{
						// The replaced item is stopped if timed, hands its last trigger to the new
						// item, is cleared, and then its object is destroyed.
						if (HeroController.Instance.LootedActiveItem is TimedItem)
						{
							((TimedItem)HeroController.Instance.LootedActiveItem).StopItem();
						}
						((ActiveItem)item).ReplaceOther(HeroController.Instance.LootedActiveItem.LastTrigger);
						HeroController.Instance.LootedActiveItem.Clear();

						Destroy(HeroController.Instance.LootedActiveItem.gameObject);
					}
					else if (GameController.Instance.IsPostBossPhase)
                    {
						// Set only when no active item was held and the game is in the post-boss
						// phase.
						HeroController.Instance.IsPendingActiveItemHint = true;
					}

					GameController.Instance.pauseSceneController.AddActiveItem(item.ItemConfig, sprite);

					HeroController.Instance.LootedActiveItem = (ActiveItem)item;
					// The new held item is kept alive and moved off-screen instead of destroyed,
					// because HeroController keeps a reference to it.
					other.gameObject.transform.position = new Vector3(-100, -100);

					HeroController.Instance.activeItemGreyUI.sprite = sprite;
					HeroController.Instance.activeItemUI.sprite = sprite;
					// Alpha is forced to 1 and the fill to full, so the held-item icons show as
					// ready.
					HeroController.Instance.activeItemGreyUI.color = new Color(HeroController.Instance.activeItemGreyUI.color.r, HeroController.Instance.activeItemGreyUI.color.g, HeroController.Instance.activeItemGreyUI.color.b, 1);
					HeroController.Instance.activeItemUI.color = new Color(HeroController.Instance.activeItemUI.color.r, HeroController.Instance.activeItemUI.color.g, HeroController.Instance.activeItemUI.color.b, 1);
					HeroController.Instance.activeItemTriggerImage.sprite = sprite;
					HeroController.Instance.activeItemUI.fillAmount = 1;
					GameController.Instance.ActiveCollected += 1;
				}

				GameController.Instance.RefreshHighScoreTxt();
			}
		}
		else if (other.CompareTag("Heart") && !stay)
		{
			// If HeartLooted returns false, the heart is shaken instead of playing the pickup
			// sound.
			if (other.GetComponent<HeartMove>().HeartLooted())
			{
				audioSource.PlayOneShot(audioPickup);
			}
			else
			{
				iTween.ShakePosition(other.gameObject, new Vector3(0.2f, 0.2f, 0f), 0.4f);
			}
		}
		else if (other.CompareTag("HalfHeart") && !stay)
		{
			if (other.GetComponent<HeartMove>().HeartLooted())
			{
				audioSource.PlayOneShot(audioPickup);
			}
			else
			{
				iTween.ShakePosition(other.gameObject, new Vector3(0.2f, 0.2f, 0f), 0.4f);
			}
		}
		else if (other.CompareTag("Shield") && !stay)
		{
			audioSource.PlayOneShot(audioPickup);
			other.GetComponent<ShieldMove>().ShieldLooted();
		}
		else if (other.CompareTag("HeartContainer") && !stay)
		{
			audioSource.PlayOneShot(audioPickup);
			other.GetComponent<HeartContainerMove>().HeartContainerLooted();
		}
		else if (other.CompareTag("Card") && !stay)
		{
			audioSource.PlayOneShot(audioPickup);

			GameController.Instance.DroppedCards.Remove(other.gameObject);

            // Detaching and disabling the collider keeps the card from triggering again while its
            // looted sequence runs.
            other.gameObject.transform.SetParent(null);
			other.gameObject.GetComponent<Collider2D>().enabled = false;

			var cardController = other.gameObject.GetComponent<CardController>();
			StartCoroutine(GameController.Instance.HandleCardFoundAchievement(cardController.Card.ID));
			StartCoroutine(RunCardFound(cardController.Card.ID));

			cardController.Looted();
		}
	}

	private System.Collections.IEnumerator RunCardFound(string cardId)
	{
		// CardFound is delayed by one frame, after the achievement coroutine has started.
		yield return null;
		CardsService.Instance.CardFound(cardId);
	}

	private void SetSortingLayer(GameObject go)
	{
		itemLoot = go.GetComponent<ItemLoot>();
		// Stores the object's ItemLoot and draws its sprite on the "Projectiles" sorting layer.
		itemLoot.itemSprite.sortingLayerName = "Projectiles";
	}
}
