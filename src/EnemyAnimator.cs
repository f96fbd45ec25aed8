using UnityEngine;

/// <summary>
/// Sets the enemy Animator's state bools, one at a time, as HeroAnimator does for the hero. The
/// final boss (Chuck) has an alien second form.
/// </summary>
public class EnemyAnimator {
    private Animator enemyAnimator;

    public bool isChuckFight;
    public bool isAlienActive;

    public EnemyAnimator(Animator _enemyAnimator) {
        enemyAnimator = _enemyAnimator;
    }

    private void SetState(string state) {
        if (enemyAnimator == null) {
            return;
        }
        foreach (string name in new[] { "walk", "attack", "attack2", "die", "intro", "alienIntro" }) {
            if (name != state) {
                enemyAnimator.SetBool(name, false);
            }
        }
        enemyAnimator.SetBool(state, true);
    }

    public void SetWalk() {
        SetState("walk");
    }

    public void SetAttack() {
        SetState("attack");
    }

    public void SetAttack2() {
        SetState("attack2");
    }

    public void SetDie() {
        SetState("die");
    }

    public void setIntro() {
        SetState("intro");
    }

    public void setAlienIntro() {
        SetState("alienIntro");
    }
}
