namespace PelreZo.Gameplay
{
/// <summary>
/// Specifies descriptively the current state of a challenge.
/// </summary>
enum ChallengeState
{
    /// <summary>
    /// Values are explicit; StateCount is the number of real states, not a state itself.
    /// </summary>
    PreGame = 0,
    InProgress = 1,
    Failed = 2,
    Completed = 3,
    StateCount = 4
}
}
