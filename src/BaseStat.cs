/// <summary>
/// Holds a numeric stat whose Amount is (BaseAmount + Modifier) * Multiplier; modifiers add up
/// while multipliers compound.
/// </summary>
public class BaseStat
{
    public BaseStat(float baseAmount)
    {
        BaseAmount = baseAmount;
        Modifier = 0;
        Multiplier = 1;
    }

    public float BaseAmount { get; set; }

    public float Modifier { get; set; }

    public float Multiplier { get; set; }

    public float Amount {
        get
        {
            // Example: base 10, ChangeModifier(2) twice and ChangeMultiplier(1.5) give (10 + 4) *
            // 1.5 = 21.
            return (BaseAmount + Modifier)*Multiplier;
        } 
    }

    public void ChangeModifier(float changeAmount)
    {
        Modifier += changeAmount;
    }

    public void ChangeMultiplier(float changeAmount)
    {
        Multiplier *= changeAmount;
    }
}
