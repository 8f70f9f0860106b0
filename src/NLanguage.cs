/// <summary>
/// Saved in PlayerPrefs as its number, so the order must not change.
/// </summary>
public enum NLanguage
{
	UNKNOWN,
	EN,
	VN,
	CN
}
