/*
 * Holds one enemy's settings as read from a level file, plus its ordered movement path and three
 * drop lists that start empty. Numeric fields that default to -1 keep that value when the level
 * file leaves them out.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyConfig
{
	public int id { get; set; }

	public string type { get; set; }

	public string name { get; set; }

	public string displayName { get; set; }

	/// <summary>
	/// Stays null until setMovementDestinations is called, because the constructor does not create
	/// this list.
	/// </summary>
	public List<MovementDestination> movementDestinations { get; set; }

	public float health;

	public float shootDelay;

	public TextAsset shootPattern;

	public float missileEverySecond = -1;

	public float missileHealth = -1;

    public bool hasLazer;

	public int resurrectTimes;

	public int restartAtIndex = -1;

    public bool flyInCurves;

	public bool respawnAtStart;

    public bool IsBoss { get; set; }

	public bool shootsAtPosition;

	public int count4Subwave;

	public float delayStart = -1;

	public float delayRestart = -1;

	public string missileColour;

	public string useColour;

	public int introImageIndex = 2;

	public int subwave = 1;

    public List<GameObject> ItemsToDrop { get; set; }

    public List<GameObject> RefillsToDrop { get; set; }

    public List<GameObject> CardsToDrop { get; set; }

     public EnemyConfig(int id)
	{
		this.id = id;

        ItemsToDrop = new List<GameObject>();
        RefillsToDrop = new List<GameObject>();
        CardsToDrop = new List<GameObject>();
	}

    public void setMovementDestinations(List<MovementDestination> movementDestinations)
	{
		this.movementDestinations = movementDestinations;
	}

	/// <summary>
	/// Returns the path length minus one. Four destinations give 3, an empty list gives -1, and a
	/// null list throws NullReferenceException.
	/// </summary>
	public int availableMovements()
	{
		return movementDestinations.Count - 1;
	}
}
