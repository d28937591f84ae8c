/// <summary>
/// Shared text for the Okay button.
/// </summary>
public class StringConstants {
	public const string BUTTON_OKAY = "Okay";
}
