/*
 * Per-waypoint route settings that the level editor saves as moveTo elements.
 */
using UnityEngine;

public class RouteEntry : MonoBehaviour
{
    public float walkDuration;
    public float standTime; 

    [Header("Lazer")]
    public bool lazer;
    public Vector2 lazerTo;

    public bool shoot;
  
}
