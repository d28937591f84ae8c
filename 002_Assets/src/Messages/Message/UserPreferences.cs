/*
 * Message carrying one notification flag; 1100018 matches the parser case that stores it.
 */
namespace Messages {
    public class UserPreferences : BaseMessage {
        public bool notification { get; set; }

        public UserPreferences() : base(-1, 1, "", 1100018) { }
    }
}
