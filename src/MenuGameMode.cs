/// <summary>
/// The game-mode choice that the main menu's play button opens.
/// </summary>
public class MenuGameMode : Menu
{
}
