/// <summary>
/// The screen the game is on. A new game starts on the title.
/// </summary>
public enum CurrentState
{
    TITLE,
    SHOP,
    PLAY,
    FAILED
}
