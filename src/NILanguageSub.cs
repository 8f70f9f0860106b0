/// <summary>
/// Registered with NLANG, which calls it at once and again on every language switch.
/// </summary>
public interface NILanguageSub
{
	void OnLanguageChanged(NLanguage language);
}
