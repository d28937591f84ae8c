using Messages;

/// <summary>
/// Puzzles' values shared with the local database (SQLConnection stores the completed puzzles).
/// </summary>
public static class PuzzlesController
{
    // status of a completed puzzle link (PuzzleLink.status)
    public const int PUZZLE_STATUS_COMPLETED = (int)MessageDataConstants.PuzzleStatus.Completed;
}
