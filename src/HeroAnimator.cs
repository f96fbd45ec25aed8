/*
 * Switches the hero's Animator between exclusive states through bool parameters. Each Set method
 * turns on one of idle, move, stand and die and clears the others and hit, so after any call at
 * most one state flag is true.
 */
using UnityEngine;

public class HeroAnimator {
    /// <summary>
    /// Every method writes parameters to this Animator, so the names used here must exist in its
    /// controller.
    /// </summary>
    private Animator heroAnimator;

    public HeroAnimator(Animator _heroAnimator) {
        heroAnimator = _heroAnimator;
    }

    public void SetIdle() {
        heroAnimator.SetBool("idle", true);
        heroAnimator.SetBool("stand", false);
        heroAnimator.SetBool("move", false);
        heroAnimator.SetBool("hit", false);
        heroAnimator.SetBool("die", false);
    }

    public void SetMoving() {
        heroAnimator.SetBool("idle", false);
        heroAnimator.SetBool("move", true);
        heroAnimator.SetBool("hit", false);
        heroAnimator.SetBool("die", false);
        heroAnimator.SetBool("stand", false);
    }

    public void SetStand()
    {
        heroAnimator.SetBool("idle", false);
        heroAnimator.SetBool("move", false);
        heroAnimator.SetBool("hit", false);
        heroAnimator.SetBool("die", false);
        heroAnimator.SetBool("stand", true);
    }

    public void SetDie() {
        heroAnimator.SetBool("idle", false);
        heroAnimator.SetBool("move", false);
        heroAnimator.SetBool("hit", false);
        heroAnimator.SetBool("die", true);
        heroAnimator.SetBool("stand", false);
    }

    public void TriggerResurrect() {
        // The resurrect trigger fires and every state bool, die included, is cleared, so no state
        // flag remains set afterwards.
        heroAnimator.SetTrigger("resurrect");
        heroAnimator.SetBool("idle", false);
        heroAnimator.SetBool("move", false);
        heroAnimator.SetBool("hit", false);
        heroAnimator.SetBool("die", false);
        heroAnimator.SetBool("stand", false);
    }
}
