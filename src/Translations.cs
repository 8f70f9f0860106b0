using System;
using System.Collections.Generic;

/// <summary>
/// Filled by JsonUtility from Resources Data/lang: {"Entries":[{"Key","EN","VN","CN"}]}.
/// </summary>
[Serializable]
public class Translations {
	public List<Translation> Entries;
}
