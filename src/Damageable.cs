/*
 * Tracks damage taken and indestructibility; Reset sets damage back to 0 and clears
 * indestructibility.
 */
using UnityEngine;

public class Damageable : MonoBehaviour
{
    public Damageable()
    {
    }

    public float Damage { get; set; }

    public bool IsIndestructible { get; set; }

    public virtual void Reset()
    {
        Damage = 0;
        IsIndestructible = false;
    }
}
