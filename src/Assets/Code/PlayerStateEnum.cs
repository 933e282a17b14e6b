/// <summary>
/// Three player states; MainUiManager shows one tier UI for each.
/// </summary>
public enum PlayerStateEnum
{
    First,
    Second,
    Third
}
