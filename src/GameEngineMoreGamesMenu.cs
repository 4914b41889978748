/// <summary>
/// The more-games screen of the main menu. Its list comes from a cross-promotion service that is
/// not part of this build, so it shows nothing of its own.
/// </summary>
public class GameEngineMoreGamesMenu : Menu
{
}
