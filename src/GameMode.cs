/// <summary>
/// The kinds of match Game plays.
/// </summary>
public enum GameMode
{
    QuickGame,
    Tutorial,
    Space,
    Shootout,
    Season
}
