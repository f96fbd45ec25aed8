/// <summary>
/// The run mode: a normal run, the seeded daily run, or Save.
/// </summary>
public enum GameMode
{
    Normal,
    DailyRun,
    Save
}
