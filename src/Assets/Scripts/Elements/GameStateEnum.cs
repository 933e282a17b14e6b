/// <summary>
/// Lists two game states: the main menu and play.
/// </summary>
public enum GameStateEnum
{
    MainMenu,
    Game
}
