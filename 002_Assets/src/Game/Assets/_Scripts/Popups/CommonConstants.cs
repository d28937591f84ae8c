/// <summary>
/// Holds shared time constants: one week is 7 × 24 × 60 × 60 × 1000 = 604,800,000 milliseconds.
/// </summary>
public class CommonConstants {
	public const long MILLIS_IN_WEEK = 7L * 24 * 60 * 60 * 1000;
}
