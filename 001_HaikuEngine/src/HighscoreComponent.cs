namespace Haiku.Engine
{
    /// <summary>
    /// Raised with the component whose score list changed.
    /// </summary>
    public delegate void HighscoresChanged(HighscoreComponent sender);

    /// <summary>
    /// Receives the score being added.
    /// </summary>
    public delegate void AddScoreCallback(Highscore newHighScore);
}
