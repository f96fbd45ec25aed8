/// <summary>
/// The kind of projectile; Default marks an ordinary shot.
/// </summary>
public enum ProjectileType
{
    Default
}
