/*
 * Resets world rotation after each frame's updates, keeping this object upright under rotating
 * parents.
 */
using UnityEngine;

public class FixRotation : MonoBehaviour
{
    void LateUpdate()
    {
        transform.rotation = Quaternion.identity;
    }
}
