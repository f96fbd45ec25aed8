/// <summary>
/// An active item's config adds the damage and cooldown read from Config/Items/ActiveItems.
/// </summary>
public class ActiveItemConfig : ItemConfig
{
    public float Damage { get; set; }
    public float Cooldown { get; set; }
}
