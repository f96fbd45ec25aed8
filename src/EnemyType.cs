/// <summary>
/// The enemy kinds the level editor places.
/// </summary>
public enum EnemyType
{
    BigDrone,
    MiniDrone,
    RoboCube,
    Biker,
    Popgirl,
    Redneck,
    Girl,
    Hipster,
    Bodyguard,
    Horsehead
}
