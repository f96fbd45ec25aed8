/*
 * Clears the "shoot" bool on the hero's muzzle animator.
 */
using UnityEngine;

public class HeroMuzzle : MonoBehaviour
{
    public void HideMuzzle()
    {
        HeroController.Instance.HeroShoot.muzzleAnim.SetBool("shoot", false);
    }
}
