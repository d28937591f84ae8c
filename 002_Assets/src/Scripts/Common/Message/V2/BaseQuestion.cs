/*
 * Base message for a board question. It holds a title, a hint, a board-rotation flag, selected
 * squares, a FEN position, a PGN record and an integer puzzle result code.
 */
namespace Messages
{
    public class BaseQuestion : BaseMessage
    {
        public string title { get; set; }
        public string hint { get; set; }
        public bool rotateBoard { get; set; }
        public string selectedSquares { get; set; }
        public string fen { get; set; }
        public int puzzleResult { get; set; }
        public string pgn { get; set; }

        public BaseQuestion(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
