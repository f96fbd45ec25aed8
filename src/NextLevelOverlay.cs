/*
 * Fills a loading bar while the player stands in this trigger and, once it is full, starts the
 * move to another room; leaving the trigger resets the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextLevelOverlay : MonoBehaviour
{
    [Header("Links")]
    public SpriteRenderer loading;

    private float progress = 0;
    private Vector2 progressV = new Vector2(1, 0);

    void OnTriggerStay2D(Collider2D other)
    {
        // Progress pauses while an item pickup is showing. In physics callbacks deltaTime is the
        // fixed step, so with a 0.02 s step it takes 50 steps, about one second, to reach 1.
        if (other.CompareTag("Player") && !HeroController.Instance.HeroLoot.ItemPickupStatus)
        {
            progress += Time.deltaTime / 1f;
            // The bar grows only vertically: x stays 1 and y equals progress.
            progressV.y = progress;
            loading.transform.localScale = progressV;

            if (progress >= 1)
            {
                loading.transform.localScale = Vector2.one;
                GameController.Instance.StartMoveRooms(false);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            progress = 0;
            progressV = new Vector2(1, 0);
            loading.transform.localScale = progressV;
        }
    }
}
