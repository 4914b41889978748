using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the menus set and the match reads: the chosen game mode, teams, kits, difficulty, match
/// duration and players, the team and game-mode data read from Resources, and the party's four
/// players, kept in GameEngineStorage.
/// </summary>
public class PlayerProfile : GameEngineSingleton<PlayerProfile>
{
    public const string VERSION = "1.0.0";

    public bool demo;
    public bool autoRun;
    public int level;                   // 0 easy, 1 normal, 2 hard, 3 pro
    public int time;                    // index into Game's match durations
    public int players;                 // local players, 0 to 4
    public Game.Team[] playersTeam = new Game.Team[4];
    public bool homeMatch = true;
    public string returnToMenuAfterGame = string.Empty;

    public GameModeDefinition selectedGameModeDefinition;
    public TeamDefinition selectedTeam1;
    public TeamDefinition selectedTeam2;
    public int[] teamColors = new int[] { 0, 1 };   // per team: 0, 1 its kits, 2, 3 their alternatives

    public List<GameModeDefinition> gameModeDefinitions = new List<GameModeDefinition>();
    public List<TeamDefinition> teamDefinitions = new List<TeamDefinition>();

    public PartyPlayer[] partyPlayers = new PartyPlayer[4];
    public PartyPlayer partyPlayer;

    void Awake()
    {
        // Teams.json holds "teamDefinitions", GameModes.json "gameModeDefinitions".
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Teams").text, this);
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("GameModes").text, this);

        GameEngineStorage storage = GameEngineSingleton<GameEngineStorage>.Instance;
        storage.onSave += StorePartyPlayers;
        PList plist = storage.plist;
        for (int i = 0; i < partyPlayers.Length; i++)
        {
            string json = plist.getString("PartyPlayer" + i, null);
            if (json == null)
            {
                partyPlayers[i] = new PartyPlayer();
                partyPlayers[i].index = i;
                partyPlayers[i].playerName = "玩家" + (i + 1);
            }
            else
            {
                partyPlayers[i] = JsonUtility.FromJson<PartyPlayer>(json);
            }
        }
        partyPlayer = partyPlayers[0];
    }

    // Game counts the party player's goals on partyPlayer and then saves the storage.
    void StorePartyPlayers()
    {
        PList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
        for (int i = 0; i < partyPlayers.Length; i++)
        {
            plist.setString("PartyPlayer" + i, JsonUtility.ToJson(partyPlayers[i]));
        }
    }

    /// <summary>
    /// The shirt colour team i (0 home, 1 away) wears under its kit scheme, as Stick.role
    /// chooses the kit.
    /// </summary>
    public Color GetTeamColor(int i)
    {
        TeamDefinition teamDef = i == 0 ? selectedTeam1 : selectedTeam2;
        Color pants = Color.black;
        Color shirt = Color.black;
        Color socks = Color.black;
        switch (teamColors[i])
        {
            case 0:
                shirt = teamDef.colShirt1;
                break;
            case 1:
                shirt = teamDef.colShirt2;
                break;
            case 2:
                teamDef.CalcAlternativeColor1(ref pants, ref shirt, ref socks);
                break;
            case 3:
                teamDef.CalcAlternativeColor2(ref pants, ref shirt, ref socks);
                break;
        }
        return shirt;
    }

    /// <summary>
    /// The party player's place, 1 to 4, among the party by this round's goal difference, then
    /// goals scored; equal players share a place.
    /// </summary>
    public int ComputeRankingRound(PartyPlayer player)
    {
        int rank = 1;
        int diff = player.goalsSelfRound - player.goalsOtherRound;
        foreach (PartyPlayer other in partyPlayers)
        {
            int otherDiff = other.goalsSelfRound - other.goalsOtherRound;
            if (otherDiff > diff || (otherDiff == diff && other.goalsSelfRound > player.goalsSelfRound))
            {
                rank++;
            }
        }
        return rank;
    }
}
