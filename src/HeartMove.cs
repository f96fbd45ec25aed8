/*
 * Heart pickup that can be taken only while the hero is not at full hearts. HeartLooted applies
 * healAmount at once and returns the heal result. Update then slides the heart at 10 units per
 * second to the point from GetHeartMovePosition, calls RefreshHearts and removes it.
 */
using UnityEngine;

public class HeartMove : MonoBehaviour
{
    [Header("Links")]
    public SpriteRenderer shadowSprite;

    public float healAmount;
    public bool Looted { get; private set; }
    private bool shouldHeal = true;
    private Vector3 moveTo;


    void Update()
    {
        if (Looted)
        {
            if (transform.position != moveTo)
            {
                transform.position = Vector3.MoveTowards(transform.position, moveTo, 10 * Time.deltaTime);
            }
            else
            {
                HeroController.Instance.HeroHealth.RefreshHearts();
                GameController.Instance.DroppedRefills.Remove(gameObject);
                // DestroyImmediate removes the object within this call rather than at the end of
                // the frame.
                DestroyImmediate(gameObject);

            }
        }
    }

    public bool HeartLooted()
    {
        if (!Looted && !HeroController.Instance.HeroHealth.HasFullHearts())
        {
            transform.SetParent(null);
            shadowSprite.enabled = false;
            moveTo = HeroController.Instance.HeroHealth.GetHeartMovePosition();
            Looted = true;
            // Healing happens at loot time, before the heart moves; arrival only calls
            // RefreshHearts.
            return HeroController.Instance.HeroHealth.HeartFound(healAmount);

        }
        return false;
    }
}
