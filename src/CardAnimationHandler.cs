/*
 * Destroys the parent object, and with it this object and its siblings.
 */
using UnityEngine;

public class CardAnimationHandler : MonoBehaviour
{
    public void DestroyMe()
    {
        Destroy(transform.parent.gameObject);
    }
}
