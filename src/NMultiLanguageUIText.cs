using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits next to a Text and shows string.Format(NLANG.GetString(Key), values) in the current
/// language, redrawn on every language switch while alive. Without values the translation is shown
/// as it is.
/// </summary>
public class NMultiLanguageUIText : MonoBehaviour, NILanguageSub
{
	public string Key;
	private string[] Values;

	void Start()
	{
		Singleton<NLANG>.Instance.Register(this);
	}

	void OnDestroy()
	{
		if (Singleton<NLANG>.Instance)
		{
			Singleton<NLANG>.Instance.Remove(this);
		}
	}

	public void OnLanguageChanged(NLanguage language)
	{
		UpdateText();
	}

	public void SetMultiLanguageKey(string key)
	{
		Key = key;
		UpdateText();
	}

	public void SetMultiLanguageValues(string[] values)
	{
		Values = values;
		UpdateText();
	}

	public void SetMultiLanguageKeyAndValues(string key, params string[] values)
	{
		Key = key;
		Values = values;
		UpdateText();
	}

	void UpdateText()
	{
		string format = Singleton<NLANG>.Instance.GetString(Key);
		GetComponent<Text>().text = Values == null ? format : string.Format(format, Values);
	}
}
