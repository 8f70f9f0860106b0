/// <summary>
/// Two kinds, Music and then Song, which are 0 and 1 as ints.
/// </summary>
public enum LevelAwardType
{
	Music,
	Song
}
