/*
 * Declares two messages tied to a coaching id, one with a coach id and a mute flag and one with
 * PGN text. Their constructors pass BaseMessage 1800056 and 1800020.
 */
namespace Messages
{
    using System;

    public class CoachMute : BaseMessage
    {
        public long coachingID { get; set; }
        public long coachID { get; set; }
        public bool mute { get; set; }

        public CoachMute()
        : base(-1, 1, "", 1800056)
        {
        }
    }

    public class CoachPgnSoFar : BaseMessage
    {
        public long coachingID { get; set; }
        public String pgn { get; set; }

        public CoachPgnSoFar()
        : base(-1, 1, "", 1800020)
        {
        }
    }
}
