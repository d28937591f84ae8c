public class StyleValueConstants {
	// Toast durations, in seconds
	public const float TOAST_SHORT = 2f;
	public const float TOAST_LONG = 4f;

	// Game link status bounds
	public const int NOT_STARTED = 0;
	public const int CANCELLED = (int)Messages.MessageDataConstants.GameLinkStatus.Canceled;

	public const long INVALID_VALUE = -1;
}
