/*
 * Moves the projectile upward in a zigzag along an iTween path to the top of the screen.
 * StartMovement builds the waypoints, and FixedUpdate recycles the projectile once it is
 * off-screen. LateUpdate orients it along its movement since the previous frame, and OnDisable
 * stops the tween.
 */
using System.Collections.Generic;
using Equationator;
using UnityEngine;

public class SinusProjectile : Projectile
{
    public float Factor { get; set; }

    public float Modifier { get; set; }

    public float Amplitude { get; set; }

    public float Frequency { get; set; }

    float startTime;

    float index = 0;

    private float StartY { get; set; }

    private Vector3 lastPosition;

    void Start()
    {
        this.MoveSpeed = new Vector2(0, 5);

        this.startTime = Time.fixedTime;
    }

    public override void Reset()
    {
        base.Reset();
        this.startTime = Time.fixedTime;
        this.Modifier = 10;
    }

    public void StartMovement()
    {
        float distance = Vector2.Distance(transform.position, new Vector2(transform.position.x, GameController.MaximumScreen.y));

        // Each Frequency of height gets one zigzag period. For example, distance 10 with Frequency
        // 4 gives 3 periods and 6 waypoints, the last at y + 12.
        int frequencyCount = Mathf.CeilToInt(distance / this.Frequency);

        var path = new List<Vector3>();

        float direction = 1;

        for (int i = 0; i < frequencyCount * 2; i++)
        {
            if (i % 2 == 0)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }

            // Even indices lie to one side and odd indices to the other, each one half a Frequency
            // higher than the previous.
            path.Add(new Vector3(this.transform.position.x + Amplitude * Factor * direction, this.transform.position.y + (i + 1) * Frequency / 2));
        }

        iTween.MoveTo(gameObject, iTween.Hash("path", path.ToArray(), "speed", MoveSpeed.y, "easetype", iTween.EaseType.linear));
    }

    protected void FixedUpdate()
    {
		if (IsTopOutOfScreen())
		{
            this.gameObject.Recycle();
		}
    }

    void LateUpdate()
    {
        var rotation = Quaternion.LookRotation(this.lastPosition - this.transform.position, Vector3.forward);
        // Only the z and w parts are kept, so the rotation stays in the 2D plane.
        rotation.x = 0f;
        rotation.y = 0f;
        this.transform.rotation = rotation;

        this.lastPosition = this.transform.position;
    }

    void OnDisable()
    {
        iTween.Stop(this.gameObject);
    }

}
