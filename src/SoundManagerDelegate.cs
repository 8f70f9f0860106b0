/// <summary>
/// Called by SoundManager when added and whenever the sound is muted or unmuted.
/// </summary>
public interface SoundManagerDelegate
{
	void OnSoundChanged();
}
