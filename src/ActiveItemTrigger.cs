/*
 * Hides its own GameObject by deactivating it whenever DisableMe is invoked.
 */
using UnityEngine;

public class ActiveItemTrigger : MonoBehaviour
{
    public void DisableMe()
    {
        this.gameObject.SetActive(false);
    }
}
