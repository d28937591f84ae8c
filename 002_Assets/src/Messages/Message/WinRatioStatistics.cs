/*
 * Message holding an int gameFormat and six int counters (ww, wb, lw, lb, dw, db), built with
 * fixed base arguments ending in 1100024.
 */
namespace Messages
{
    public class WinRatioStatistics : BaseMessage
    {
        public int gameFormat { get; set; }
        public int ww { get; set; }
        public int wb { get; set; }
        public int lw { get; set; }
        public int lb { get; set; }
        public int dw { get; set; }
        public int db { get; set; }

        public WinRatioStatistics() : base(-1, 1, "", 1100024) { }
    }
}
