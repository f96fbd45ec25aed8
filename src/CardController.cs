/*
 * Holds a card's renderers and plays its loot sequence: Looted moves every part onto the
 * ItemAnimations sorting layer, fires the loot trigger and starts a coroutine that moves the card
 * to the origin.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CardController : MonoBehaviour
{
    public CardInfo Card { get; set; }

    [Header("Links")] public SpriteRenderer cardImage;
    public SpriteRenderer cardFront;
    public SpriteRenderer cardBack;
    public Animator cardAnim;
    public Canvas cardTextCanvas;
    public Text cardText;

    public void DestroyMe()
    {
        Destroy(gameObject);
    }

    public void Looted()
    {
        cardImage.sortingLayerName = "ItemAnimations";
        cardTextCanvas.sortingLayerName = "ItemAnimations";
        cardFront.sortingLayerName = "ItemAnimations";
        cardBack.sortingLayerName = "ItemAnimations";
        cardAnim.SetTrigger("loot");
        StartCoroutine(MoveCardHolder());
    }

    IEnumerator MoveCardHolder()
    {
        // Waits until the end of the frame before reading the base layer's current state length,
        // which becomes the tween time, so the move lasts that long.
        yield return new WaitForEndOfFrame();
        var length = cardAnim.GetCurrentAnimatorStateInfo(0).length;
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0, 0, 0), "time", length, "easetype", iTween.EaseType.linear));
    }
}
