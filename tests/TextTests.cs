// Texts: NLANG language switch redrawing NMultiLanguageUIText, missing keys, and the keys the code uses.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks that NMultiLanguageUIText redraws its Text when NLANG switches language, formatting the
/// key's string with its values, and that a missing key yields an empty string. It also reads the
/// lang data file and the source folder to require that each key the code passes as a string
/// literal has EN, VN and CN texts.
/// </summary>
public class TextTests
{
    public TextTests() => Harness.Init();

    static (Text, NMultiLanguageUIText) MakeText(string name)
    {
        var go = new GameObject(name);
        return (go.AddComponent<Text>(), go.AddComponent<NMultiLanguageUIText>());
    }

    [Fact]
    public void LanguageSwitchRedrawsTextsWithTheirValues()
    {
        var nlang = Singleton<NLANG>.Instance;
        nlang.SwitchLanguageTo(NLanguage.EN);
        var (best, bestKey) = MakeText("Best");
        // The value fills the key's string, so Your Best with 42 reads Your best: 42 in EN.
        bestKey.SetMultiLanguageKeyAndValues("Your Best", "42");
        var (on, onKey) = MakeText("On");
        onKey.Key = "On";                                   // a key set in the scene, no values
        Host.RunFrame();
        Assert.Equal(("Your best: 42", "On"), (best.text, on.text));

        nlang.SwitchLanguageTo(NLanguage.VN);
        Assert.Equal(("Kỷ lục của bạn: 42", "Bật"), (best.text, on.text));
        bestKey.SetMultiLanguageValues(new[] { "7" });
        nlang.SwitchLanguageTo(NLanguage.CN);
        Assert.Equal(("你的最佳：7", "开"), (best.text, on.text));

        UnityEngine.Object.Destroy(best.gameObject);       // a destroyed text is no longer redrawn
        Host.RunFrame();
        nlang.SwitchLanguageTo(NLanguage.EN);
        // The destroyed text keeps its CN string while the live one changes back to EN.
        Assert.Equal(("你的最佳：7", "On"), (best.text, on.text));

        onKey.SetMultiLanguageKeyAndValues("No such key", "1");   // NLANG gives an empty string
        Assert.Equal("", on.text);
        Assert.Equal("", nlang.GetString("No such key"));
        UnityEngine.Object.Destroy(on.gameObject);
        Host.RunFrame();
    }

    [Fact]
    public void EveryKeyTheCodeUsesHasAllThreeLanguages()
    {
        var entries = JsonUtility.FromJson<Translations>(Resources.Load<TextAsset>("Data/lang").text).Entries;
        // No key may appear twice in the file.
        Assert.Equal(entries.Count, entries.Select(e => e.Key).Distinct().Count());
        Assert.All(entries, e => Assert.True(!string.IsNullOrEmpty(e.EN) && !string.IsNullOrEmpty(e.VN) && !string.IsNullOrEmpty(e.CN), e.Key));

        var src = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(src.FullName, "src"))) src = src.Parent;
        var used = Directory.GetFiles(Path.Combine(src.FullName, "src"), "*.cs")
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"(?:SetMultiLanguageKey(?:AndValues)?|GetString)\s*\(\s*""([^""]+)""").Select(m => m.Groups[1].Value))
            .Distinct().ToList();
        Assert.NotEmpty(used);
        Assert.All(used, key => Assert.Contains(entries, e => e.Key == key));
    }
}
