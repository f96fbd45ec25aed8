/*
 * Pickup that, once looted, detaches from its parent, hides its shadow and moves at 10 units per
 * second toward a point from the hero's health. On arrival it grants one heart container, leaves
 * DroppedRefills and destroys itself.
 */
using UnityEngine;

public class HeartContainerMove : MonoBehaviour
{
    [Header("Links")]
    public SpriteRenderer shadowSprite;
    public bool Looted { get; private set; }

    private Vector3 moveTo;

    void Update()
    {
        if (Looted)
        {
            if (gameObject.transform.position != moveTo)
            {
                gameObject.transform.position = Vector3.MoveTowards(transform.position, moveTo, 10 * Time.deltaTime);
            }
            else
            {
                HeroController.Instance.HeroHealth.HeartContainerFound(1);
                GameController.Instance.DroppedRefills.Remove(gameObject);
                Destroy(gameObject);

            }
        }
    }

    public void HeartContainerLooted()
    {
        // The Looted guard turns repeat calls into no-ops, so the target point is fixed at the
        // first loot.
        if (!Looted)
        {
            transform.SetParent(null);
            shadowSprite.enabled = false;
            moveTo = HeroController.Instance.HeroHealth.GetHeartContainerMovePosition();
            Looted = true;
        }
    }
}
