/// <summary>
/// The kind of hit a bullet does; it picks the death explosion.
/// </summary>
public enum EffectType
{
    Default,
    Lightning
}
