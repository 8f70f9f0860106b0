/*
 * Translates keys into the current language and notifies registered subscribers when the language
 * changes. Awake restores the saved language from PlayerPrefs, falling back to the Constant
 * default, and parses the Data/lang JSON. GetString searches the entries one by one; the first
 * matching key wins, and an unknown key returns an empty string. SwitchLanguageTo notifies
 * subscribers first and then saves the choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Translation {
	public string Key;
	public string EN;
	public string VN;
	public string CN;

	public string Value(NLanguage language) {
		switch (language) {
		case NLanguage.EN:
			return EN;
		case NLanguage.VN:
			return VN;
		case NLanguage.CN:
			return CN;
		}
		// Reached for an enum value with no case, such as an int restored from PlayerPrefs that
		// matches none of the three.
		return string.Empty;
	}

}

public class NLANG : Singleton<NLANG> {
	public NLanguage CurrentLanguage;
	private Translations translations;

	private List<NILanguageSub> LanguageSubs = new List<NILanguageSub>();

	void Awake () {
		CurrentLanguage = (NLanguage)PlayerPrefs.GetInt(NLANGUAGE_KEY, (int)Constant.DEFAULT_LANGUAGE);

		var text = Resources.Load<TextAsset>("Data/lang").text;
		translations = JsonUtility.FromJson<Translations>(text);
	}

	public void Register (NILanguageSub languageSub) {
		if (!LanguageSubs.Contains(languageSub)) {
			LanguageSubs.Add(languageSub);
			// A null can be stored in the list but is never called; a new subscriber gets the
			// current language at once.
			if (languageSub != null)
				languageSub.OnLanguageChanged(CurrentLanguage);
		}
	}

	public void Remove (NILanguageSub languageSub) {
		if (LanguageSubs.Contains(languageSub)) {
			LanguageSubs.Remove(languageSub);
		}
	}

	void NotifyAll (NLanguage language) {
		foreach (var languageSub in LanguageSubs) {
			if (languageSub != null)
				languageSub.OnLanguageChanged(language);
		}
	}

	public string GetString (string key)
	{
		return GetString(key, CurrentLanguage);
	}

	string GetString (string key, NLanguage language)
	{
		Translation translation = translations.Entries.Find(x => x.Key == key);
		if (translation != null)
			return translation.Value(language);
		return string.Empty;
	}

	private static string NLANGUAGE_KEY = "NLANGUAGE_KEY";
	public void SwitchLanguageTo (NLanguage language) {
		CurrentLanguage = language;
		// Notify All
		NotifyAll(CurrentLanguage);

		// Save
		PlayerPrefs.SetInt(NLANGUAGE_KEY, (int)CurrentLanguage);
		PlayerPrefs.Save();

		Debug.Log("Switch to language: " + language);
	}

	public void Init() {
		
	}
}
