/*
 * Projectile that hops from enemy to enemy. Each enemy it touches is recorded; once the record
 * reaches ChainLength it recycles itself, otherwise it retargets the nearest enemy outside that
 * record. Each physics step it turns toward a living target, moves by MoveSpeed and schedules an
 * off-screen check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChainSeekingProjectile : SeekingProjectile
{
    public int ChainLength { get; set; }

    /// <summary>
    /// Created in Awake and emptied in Reset, so a reused instance starts with no contacts.
    /// </summary>
    private List<EnemyController> EnemyContacts { get; set; }

    void Awake()
    {
        EnemyContacts = new List<EnemyController>();
    }

    public override void Reset()
    {
        base.Reset();
        ChainLength = 0;
        IsIndestructible = true;
        EnemyContacts.Clear();
    }

    public override void FixedUpdate()
    {
        if (Target && !Target.IsDead)
        {
            // Zeroing x and y of the look rotation keeps only the z and w parts, so the turn stays
            // in the 2D plane.
            Quaternion quat = Quaternion.LookRotation(transform.position - Target.transform.position, Vector3.forward);
            quat.x = 0;
            quat.y = 0;
            transform.rotation = quat;
        }


        transform.Translate(MoveSpeed * Time.fixedDeltaTime);
        // A new coroutine starts every physics step; each one waits for the end of the frame and
        // recycles the projectile if it is off screen.
        StartCoroutine(Check());
    }

    private IEnumerator Check()
    {
        yield return new WaitForEndOfFrame();

        if (this.IsOutOfScreen())
            gameObject.Recycle();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            EnemyContacts.Add(other.GetComponent<EnemyController>());
            // With ChainLength 3, the first two enemies cause a retarget and the third recycles
            // it. With ChainLength 0, as left by Reset, the first hit recycles it.
            if (EnemyContacts.Count >= ChainLength)
            {
                gameObject.Recycle();
            }
            else
            {
                Target = EnemyUtils.FindNearestEnemy(transform.position, EnemyContacts);
            }
        }
    }
}
