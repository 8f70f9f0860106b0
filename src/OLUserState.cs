/// <summary>
/// Five states. Unknown comes first, so it is the default value of a field of this type.
/// </summary>
public enum OLUserState
{
	Unknown,
	Waiting,
	Playing,
	Lose,
	Win
}
