using UnityEngine;

/// <summary>
/// The hero's homing missile: it flies along its up axis at MissileSpeed and turns, at the rate
/// turn, toward FixedTarget when HasFixedTarget is set, otherwise toward Target or the nearest
/// enemy. It recycles itself off screen.
/// </summary>
public class Rocket : Damageable
{
    public float turn = 4.0f;

    public EnemyController Target { get; set; }
    public bool HasFixedTarget { get; set; }
    public Vector2 FixedTarget { get; set; }
    public float MissileSpeed { get; set; }

    public void Init()
    {
        turn = 4.0f;
    }

    void FixedUpdate()
    {
        Vector2 aim;
        if (HasFixedTarget)
        {
            aim = FixedTarget;
        }
        else
        {
            if (!Target || Target.IsDead)
            {
                Target = EnemyUtils.FindNearestEnemy(transform.position);
            }
            aim = Target ? (Vector2)Target.transform.position : (Vector2)(transform.position + transform.up);
        }

        Vector2 direction = aim - (Vector2)transform.position;
        if (direction.sqrMagnitude > 0.0001f)
        {
            Quaternion lookTo = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookTo, Time.deltaTime * turn);
        }
        transform.position += transform.up * MissileSpeed * Time.deltaTime;

        if (GameController.IsOutOfScreen(transform.position))
        {
            gameObject.Recycle();
        }
    }
}
