/// <summary>
/// Base for passive items; Prepare is a no-op unless a subclass overrides it.
/// </summary>
public abstract class PassiveItem : Item {
	public override void Prepare () {}
}
