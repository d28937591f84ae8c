/// <summary>
/// Handler of the non-stop play of the game table (GameMenuButton imports its members).
/// </summary>
public static class PlayNonStopHandler
{
}
