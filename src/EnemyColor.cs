/// <summary>
/// The editor colour of an enemy.
/// </summary>
public enum EnemyColor
{
    red,
    blue
}
