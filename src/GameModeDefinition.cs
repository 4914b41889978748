/// <summary>
/// A game mode as read from Resources/GameModes.json: what kind of match it plays, whether the
/// party takes turns, whether the replay is offered and, for a season, which season.
/// </summary>
[System.Serializable]
public class GameModeDefinition
{
    public string name;
    public GameMode gameMode;
    public bool partyMode;
    public bool recordingSupported;
    public SeasonDefinition seasonDefinition;
}
