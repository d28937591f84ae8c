// Ids of the busy cursor, so that only its owner hides it.
public static class BusyCursorType {
	public const long OverAllScreenNoFade = 1;
}
