/*
 * Forwards the hero's death and resurrection steps to HeroHealth and GameController, keeping no
 * state of its own.
 */
using UnityEngine;

public class HeroDie : MonoBehaviour
{
    public void HandleDeathScene()
    {
        // A real death starts the game-over overlay coroutine on this component and hides the
        // pause button. A fake death only tells HeroHealth that its animation has finished.
        if (!HeroController.Instance.HeroHealth.FakeDead)
        {
            StartCoroutine(HeroController.Instance.HeroHealth.StartGameOverLayOver());
            GameController.Instance.pauseBtn.gameObject.SetActive(false);
        }
        else
        {
            HeroController.Instance.HeroHealth.FakeDeathAnimationDone();
        }
    }

    public void ResurrectDone()
    {
        HeroController.Instance.HeroHealth.ResurrectDone();
    }

    public void ShowUnicornSpeechBubble()
    {
        GameController.Instance.DisplayUnicornBubble(I18N.Instance.Get("resurrect"), 0);
    }

    public void HideUnicornSpeechBubble()
    {
        GameController.Instance.HideUnicornBubble();
    }
}
