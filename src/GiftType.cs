/// <summary>
/// Playfield casts 2, 3 and 4 to a gift when no chance hits, so those must stay concrete gifts.
/// </summary>
public enum GiftType
{
	UNKNOWN,
	MUSIC_SMALL,
	MUSIC_BIG,
	LIFE,
	DIAMOND,
	RANDOM
}
