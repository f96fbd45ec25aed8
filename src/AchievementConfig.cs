using System;

/// <summary>
/// One row of Config/Achievements/Achievements; ExternalID is the ID the platform (Steam) knows.
/// </summary>
public class AchievementConfig
{
    public string InternalID { get; set; }
    public string GoogleID { get; set; }
    public string IosID { get; set; }
    public string SteamID { get; set; }
    public int Amount { get; set; }
    public AchievementType Type { get; private set; }

    public string ExternalID
    {
        get { return SteamID; }
    }

    public void SetType(string type)
    {
        Type = (AchievementType)Enum.Parse(typeof(AchievementType), type);
    }
}
