/// <summary>
/// The states of GameController during a run.
/// </summary>
public enum GamePhase
{
    Playing,
    Pause,
    PreTauntScene,
    TauntScene,
    PostTauntScene,
    DeathScene,
    FinalBossOutro
}
