public class Constants {
    // Index of the time type in the time type scroller.
    public static class TimeType {
        public const int DAILY = 0;
        public const int LIVE = 1;
        public const int CUSTOM = 2;
    }
}
