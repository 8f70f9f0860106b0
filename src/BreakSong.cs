/// <summary>
/// Marks the end of the song.
/// </summary>
public class BreakSong : Break
{
}
