/// <summary>
/// States of a match. None (0) is the state before the match begins: GameStateManager starts at 0
/// and only acts on a change.
/// </summary>
public enum GameState
{
    None,
    GameBegan,
    Play,
    Paused,
    WaitForEnd,
    WaitEndTime,
    GameEnded
}
