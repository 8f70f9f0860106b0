// Song sheets: lengths, chords, paragraphs, validation, playback timing, sub-score merging, shipped data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds song sheets as JSON text, parses them the way the game's parser does, and checks what the
/// parsed Song and the GSong built from it report. Para writes one paragraph, Sheet wraps
/// paragraphs into a sheet, and Parse swaps single quotes for double quotes before resampling and
/// parsing. The tests cover note, rest and chord lengths, bars and paragraph fields, CheckValidate
/// on good and broken sheets, the timing of played clips read from the log, how sub-line scores
/// fold into main-line nodes, and whether the shipped sheets and the song and album tables agree.
/// </summary>
public class SongTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the harness and the three singletons are
    /// initialised again before every test.
    /// </summary>
    public SongTests()
    {
        Harness.Init();
        Singleton<MusicRSManager>.Instance.Init();   // its Awake loads the symbol map
        Singleton<SoundManager>.Instance.Init();     // its Awake loads the clips the checks look up
        Singleton<LCDataManager>.Instance.Init();
    }

    // As SongParser.ParseSong does with a sheet's text; single quotes stand for double quotes.
    static Song Parse(string sheet) => Song.ParsedFromData(JSON.Parse(SongParser.ResampleSongData(sheet.Replace('\'', '"'))));

    /// <summary>
    /// The beat value is written with the invariant culture so 0.5 comes out as 0.5 and never 0,5,
    /// which would break the JSON; Para(2, 0.5f, "e1[k]") gives
    /// {'id':2,'baseBeats':0.5,'scores':['e1[k]']}, and the first string in lines becomes the main
    /// line.
    /// </summary>
    static string Para(int id, float baseBeats, params string[] lines) =>
        "{'id':" + id + ",'baseBeats':" + baseBeats.ToString(CultureInfo.InvariantCulture) + ",'scores':['" + string.Join("','", lines) + "']}";

    /// <summary>
    /// Sheet(120, p) gives {'baseBpm':120,'musics':[p]}; the bpm is an int and needs no culture
    /// handling.
    /// </summary>
    static string Sheet(int bpm, params string[] paras) => "{'baseBpm':" + bpm + ",'musics':[" + string.Join(",", paras) + "]}";

    [Fact]
    public void NoteRestAndChordLengthsAndParagraphs()
    {
        // Semicolons split the main line into bars, five here, while the line counts of the two
        // paragraphs, two and three, decide which sub-lines get filled.
        var song = Parse(Sheet(120,
            Para(1, 1, "c1[h],H;d1[i],I,e1[j],J;f1[k],K,3<g1[l]>,L;a1[m],M,b1[n],N,c2[o],KO;c1.e1.g1[kl],JK", "c[h]"),
            Para(2, 0.5f, "e1[k]", "c[k]", "g[k]")));

        var main = song.Paragraphs[0].MainLine.SongBars.SelectMany(b => b.BarScores).ToList();
        // The lengths halve from 8 down through the letter codes, a capital such as H takes the
        // length of its lowercase code, and two letters add up: kl gives 1 + 0.5 = 1.5 and JK
        // gives 2 + 1 = 3.
        Assert.Equal(new[] { 8, 8, 4, 4, 2, 2, 1, 1, .5f, .5f, .25f, .25f, .125f, .125f, .075f, 1, 1.5f, 3 }, main.Select(s => s.Length));
        Assert.Equal(new[] { "c1", "H", "d1", "I", "e1", "J", "f1", "K", "g1", "L", "a1", "M", "b1", "N", "c2", "KO", "c1.e1.g1", "JK" },
            main.Select(s => s.CoreNode));
        Assert.Equal(5, song.Paragraphs[0].MainLine.SongBars.Count);
        // With two lines SubLine01 stays null; paragraph 2's three lines fill SubLine01 and leave
        // SubLine02 null.
        Assert.Null(song.Paragraphs[0].SubLine01);
        Assert.Equal(2, song.Paragraphs[1].ID);
        Assert.Equal(0.5f, song.Paragraphs[1].BaseBeats);
        Assert.NotNull(song.Paragraphs[1].SubLine01);
        Assert.Null(song.Paragraphs[1].SubLine02);
        // At 120 bpm a beat lasts 60 / 120 = 0.5 s.
        Assert.Equal(0.5f, song.BeatBaseTime);
        // Length is in beats: paragraph 1's main line sums to 37.325 and paragraph 2 adds its one
        // k note, which its baseBeats of 0.5 does not halve; at 0.5 s a beat, LengthInSecond is
        // half of that.
        Assert.Equal(37.325f + 1, song.Length(), 3);
        Assert.Equal((37.325f + 1) / 2, song.LengthInSecond(), 3);
        Assert.True(song.CheckValidate());
    }

    [Fact]
    public void CheckValidateRejectsBadSheets()
    {
        // A sheet that passes, with dotted chords, caret ornaments, the sharp #f, an empty third
        // line and G-1.
        Assert.True(Parse(Sheet(100, Para(1, 1, "c1[k],K,c1.e1[j],c1^e1^g1[k]", "#f[k],J", "", "G-1[k]"))).CheckValidate());
        for (int i = 0; i < 4; i++)   // an unknown tone, alone or in a chord, on any of the four lines
        {
            var lines = new[] { "c1[k]", "c[k]", "e[k]", "g[k]" };
            // Even-numbered lines get the unknown tone inside a chord and odd ones alone, so both
            // shapes are tried across the main line and the three sub-lines.
            lines[i] = i % 2 == 0 ? "c1.zz[k]" : "zz[k]";
            // Paragraph 1 stays valid, so the failure can only come from the changed line of
            // paragraph 2, which the message names.
            Assert.False(Parse(Sheet(100, Para(1, 1, "c1[k]", "c[k]"), Para(2, 1, lines))).CheckValidate(), "line " + i);
            lines[i] = "c1[k],e]k[";   // a score that fails to parse
            Assert.False(Parse(Sheet(100, Para(1, 1, "c1[k]", "c[k]"), Para(2, 1, lines))).CheckValidate(), "null on line " + i);
        }
        Assert.False(Parse(Sheet(100, Para(1, 1, "c1[k]"))).CheckValidate());             // one line only
        Assert.False(Parse(Sheet(100, Para(1, 1, "c1^e1~g1[k]", "c[k]"))).CheckValidate()); // two kinds of ornament in one node
        Assert.False(Parse(Sheet(100, Para(1, 1, "c1[k],zz^e1[k]", "c[k]"))).CheckValidate()); // an ornament part without a clip
    }

    [Fact]
    public void PlayKeepsNoteChordOrnamentAndParagraphTiming()
    {
        if (Singleton<SoundManager>.Instance.SoundMuted) Singleton<SoundManager>.Instance.Unmute();
        // Paragraph 1 holds two one-beat nodes, so paragraph 2 starts 2 × 0.5 = 1 s into the song.
        var song = Parse(Sheet(120, Para(1, 1, "c1[k],d1^e1^f1[k]", "c.e[j]"), Para(2, 1, "K,g1[k]", "g[j]")));
        // Each log line reads [time] audio Audio/Music/name volume; the time is cut between the
        // leading [ and the ], and the text after Music/ keeps name and volume together, such as c
        // 0.9.
        var played = Harness.Frames(150, () => song.Play(1f))
            .Where(l => l.Contains("audio Audio/Music/"))
            .Select(l => (t: float.Parse(l.Substring(1, l.IndexOf(']') - 1), CultureInfo.InvariantCulture),
                          what: l.Substring(l.IndexOf("Music/") + 6))).ToList();
        float t0 = played[0].t;
        // Main-line clips play at volume 1 and sub-line clips at 0.9; the ornament d1^e1^f1
        // spreads its tones 0.125 s apart from 0.5 s, and the rest K plays the empty clip.
        var expected = new (float, string)[] { (0, "c1 1"), (0, "c 0.9"), (0, "e 0.9"), (0.5f, "d1 1"), (0.625f, "e1 1"), (0.75f, "f1 1"),
            (1, "empty 1"), (1, "g 0.9"), (1.5f, "g1 1") };
        // Both lists are sorted so the check is on which clips played, not on the order the frames
        // logged them.
        Assert.Equal(expected.Select(e => e.Item2).OrderBy(s => s, StringComparer.Ordinal), played.Select(p => p.what).OrderBy(s => s, StringComparer.Ordinal));
        foreach (var (t, what) in expected)   // frames are 1/60 s, and each nested sequence starts a frame after its maker
            Assert.True(Math.Abs(played.First(p => p.what == what).t - t0 - t) < 0.04f, what + " at " + t + ": " + string.Join(", ", played));
        song.Stop();
    }

    [Fact]
    public void SubScoresMergeIntoTheMainNodeTheyFallIn()
    {
        // c1 and d1 last two beats each, so c1 covers beats 0 to 2 and d1 beats 2 to 4; a sub
        // score joins the node its start falls in, with Delay counted in beats from that node's
        // start.
        var song = GSong.ParseFromSong(Parse(Sheet(120,
            Para(1, 1, "c1[j],d1[j]", "c[k],e[k],g[k],K", "L,a[l],J,K,b[j]"),
            Para(7, 0.5f, "e1[k]", "M,g[m],L"))));
        string Subs(GSongScore node) => string.Join(" ", node.SubScores.Select(s => s.Delay + s.Score.CoreNode).OrderBy(s => s, StringComparer.Ordinal));

        Assert.Equal(2, song.Paragraphs.Count);
        var first = song.Paragraphs[0].Nodes;
        Assert.Equal(new[] { "c1", "d1" }, first.Select(n => n.MainScore.CoreNode));
        Assert.Equal("0.5a 0L 0c 1J 1e", Subs(first[0]));
        // g and the first K start at beats 2 and 3, the second K also at 3, so the delays into d1
        // are 0, 1 and 1.
        Assert.Equal("0g 1K 1K", Subs(first[1]));    // the b starting at the main line's end is dropped
        // In paragraph 7 the sub-line's M, g and L last 0.25, 0.25 and 0.5, so they start 0, 0.25
        // and 0.5 into e1; the baseBeats of 0.5 does not scale these delays.
        Assert.Equal("0.25g 0.5L 0M", Subs(song.Paragraphs[1].Nodes[0]));
        Assert.Equal(7, song.Paragraphs[1].ID);
        Assert.Equal(0.5f, song.Paragraphs[1].BaseBeats);
        // Two beats each for c1 and d1 plus one for e1 give 5.
        Assert.Equal(5f, song.Length());
        Assert.Equal(0.5f, song.BeatBaseTime);
    }

    [Fact]
    public void ShippedSheetsAreValidAndTheTablesAgree()
    {
        var rows = Singleton<LCDataManager>.Instance.SongTable.RowList;
        var sheets = Resources.LoadAll<TextAsset>("Sheets");
        Assert.NotEmpty(sheets);
        foreach (var sheet in sheets)
        {
            var song = Singleton<MusicRSManager>.Instance.ParsedSongByFileName(sheet.name);
            // Each sheet must parse, pass CheckValidate, have a positive length and be named by a
            // SongTable row; the check after the loop asks the reverse, that each row names an
            // existing sheet.
            Assert.True(song != null && song.CheckValidate() && song.Length() > 0, sheet.name);
            Assert.Contains(rows, r => r.SongFile == sheet.name);
        }
        Assert.All(rows, r => Assert.Contains(sheets, s => s.name == r.SongFile));
        Assert.Contains(rows, r => r.SongID == Constant.DEFAULT_SONG_ID);
        // Every song ID an album lists must have a row in the song table.
        foreach (var album in Singleton<LCDataManager>.Instance.AlbumTable.RowList)
            Assert.All(album.AlbumSongs, id => Assert.Contains(rows, r => r.SongID == id));

        // Frames(0, ...) collects the log lines of both scans, which must announce the search and
        // report nothing failed, invalid or wrong.
        var lines = Harness.Frames(0, () =>
        {
            Singleton<LCDataManager>.Instance.FindInvalidSong();
            Singleton<MusicRSManager>.Instance.FindDataLostSong();
        });
        Assert.Contains(lines, l => l.Contains("Finding lost song"));
        Assert.DoesNotContain(lines, l => l.Contains("failed") || l.Contains("unvalid") || l.Contains("HEHE") || l.Contains("wrong"));

        // A sheet that is not JSON at all and one with a paragraph that is not one, sorted first, are
        // reported and the later sheets are still checked.
        string bad = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Sheets", "0 not json.json");
        string badParagraph = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Sheets", "0 null paragraph.json");
        // The files go into the Resources/Sheets folder beside the test binaries, where the scan
        // reads sheets from.
        System.IO.File.WriteAllText(bad, "not a sheet");
        System.IO.File.WriteAllText(badParagraph, "{\"baseBpm\":100,\"musics\":[null]}");
        // The finally deletes both files even when the scan throws, so later tests see only the
        // shipped sheets.
        try
        {
            lines = Harness.Frames(0, () => Singleton<MusicRSManager>.Instance.FindInvalidSong());
        }
        finally
        {
            System.IO.File.Delete(bad);
            System.IO.File.Delete(badParagraph);
        }
        // Substring(12) drops the first 12 characters of each line, and the per-sheet data-invalid
        // lines are filtered out, leaving the header, one Song failed line per bad file in name
        // order, and the closing rule.
        Assert.Equal(new[] { "Finding invalid song:", "Song failed: 0 not json", "Song failed: 0 null paragraph", "-----------------------" },
            lines.Where(l => !l.Contains("Something wrong, data invalid")).Select(l => l.Substring(12)));
    }
}
