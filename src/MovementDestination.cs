/// <summary>
/// Holds one step of an enemy path: either a move to x, y taking speed seconds, or a pause lasting
/// standTime, with optional laser and attack flags.
/// </summary>
public class MovementDestination
{
	public float x { get; set; }

	public float y { get; set; }

	public float speed { get; set; }

    public float lazerToX;

    public float lazerToY;

	public float lazerTime;

	public bool hasLazerCoordinates;

	public bool shoot;

	public float standTime;

	public bool kmhmh;

	public bool roundHouse;

	public MovementDestination(float x, float y, float time)
	{
		this.x = x;
		this.y = y;
		speed = time;
	}

	public MovementDestination(float standTime)
	{
		this.standTime = standTime;
	}
}
