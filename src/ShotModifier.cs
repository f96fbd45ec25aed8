/// <summary>
/// The weapon upgrade: looted like a passive item, it raises the hero's shoot level.
/// </summary>
public class ShotModifier : PassiveItem
{
    public override void Looted()
    {
        base.Looted();
        HeroController.Instance.HeroShoot.IncreaseShootLevel();
    }
}
