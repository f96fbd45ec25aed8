/// <summary>
/// The achievement categories; the names match the type attribute of Config/Achievements/Achievements.
/// </summary>
public enum AchievementType
{
    KillsPerRun,
    KillStreak,
    UniqueBossKills,
    UniqueCards,
    UniqueActiveItems,
    UniquePassiveItems,
    KilledFinalBoss,
    KilledFinalBossDailyRun,
    KilledFinalBossCardHunt,
    SawBloodirony,
    KilledBloodIrony
}
