using UnityEngine;

/// <summary>
/// A pooled bullet. Each physics step it moves by MoveSpeed along its own axes and recycles itself
/// once off screen; a bouncing one turns back at the screen edges up to MaxBounces times. It
/// carries the damage, bounce and explosion flags that EnemyController reads on a hit.
/// </summary>
public class Projectile : Damageable
{
    public Vector2 MoveSpeed { get; set; }
    public ProjectileType Type { get; set; }
    public EffectType ProjectileEffect { get; set; }
    public EnemyController EnemyParent { get; set; }
    public bool IsBouncing { get; set; }
    public int MaxBounces { get; set; }
    public int CurrentBounces { get; set; }
    public bool DestroyOnBossContact { get; set; }
    public bool ExplodeOnEnemyContact { get; set; }

    public override void Reset()
    {
        base.Reset();
        MoveSpeed = Vector2.zero;
        Type = ProjectileType.Default;
        ProjectileEffect = EffectType.Default;
        EnemyParent = null;
        IsBouncing = false;
        MaxBounces = 0;
        CurrentBounces = 0;
        DestroyOnBossContact = false;
        ExplodeOnEnemyContact = false;
    }

    public virtual void FixedUpdate()
    {
        transform.Translate(MoveSpeed * Time.deltaTime);

        if (IsBouncing && CurrentBounces < MaxBounces)
        {
            Vector3 position = transform.position;
            float angle = transform.eulerAngles.z;
            if (GameController.IsLeftOutOfScreen(position) || GameController.IsRightOutOfScreen(position))
            {
                transform.rotation = Quaternion.Euler(0, 0, -angle);
                CurrentBounces++;
            }
            else if (GameController.IsTopOutOfScreen(position) || GameController.IsBottomOutOfScreen(position))
            {
                transform.rotation = Quaternion.Euler(0, 0, 180 - angle);
                CurrentBounces++;
            }
        }
        else if (IsOutOfScreen())
        {
            gameObject.Recycle();
        }
    }

    public bool IsOutOfScreen()
    {
        return GameController.IsOutOfScreen(transform.position);
    }

    public bool IsTopOutOfScreen()
    {
        return GameController.IsTopOutOfScreen(transform.position);
    }
}
