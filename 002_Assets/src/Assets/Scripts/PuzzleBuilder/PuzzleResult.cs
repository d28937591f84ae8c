// Puzzle.result: 1 won, 2 mate, 3 draw, 4 lost.
public static class PuzzleResult
{
    public const int CHECKMATE = 2;
    public const int DRAW = 3;
}
