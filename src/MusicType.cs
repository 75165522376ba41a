/// <summary>
/// Two music values; None comes first, so an unset MusicType field reads as None.
/// </summary>
public enum MusicType {
	None,
	SELECT_MUSIC
}
