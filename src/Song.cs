/*
 * Holds a song parsed from JSON and plays it through DOTween. A song has a per-beat time and
 * paragraphs; each paragraph has one main line, a required first sub line and up to two more. Each
 * line is a string split by ";" into bars, and each bar is split by "," into scores whose lengths
 * in beats come from the score text. Lengths add up from scores to bars, lines and paragraphs, and
 * times are those beats multiplied by BeatBaseTime. Every sequence Play builds carries one shared
 * id, so Pause, Resume and Stop act on the song and all its paragraph lines together.
 */
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Song là 1 bài nhạc, mỗi bài có
/// - base beat time, beat time chuẩn để tính time các node
/// - Mỗi Song chia ra thành từng đoạn Paragraph
/// </summary>
public class Song
{
    /// <summary>
    /// Time of one beat, from SongParser.BeatBaseTime applied to the JSON "baseBpm"; every interval
    /// below is beats times this value divided by the speed scale.
    /// </summary>
    public float BeatBaseTime;
    public List<SongParagraph> Paragraphs = new List<SongParagraph>();

    public override string ToString()
    {
        string log = string.Empty;
        log += "--------- Song Info ---------------------\n";
        log += "BaseBPM: " + BeatBaseTime + "\n";

        log += "Song Paragraphs: " + Paragraphs.Count + "\n";
        foreach (var paragraph in Paragraphs)
        {
            log += paragraph.ToString();
            log += "\n";
        }

        log += "-----------------------------------------";
        
        return log;
    }

    /// <summary>
    /// Returns null on null input, on a paragraph that fails to parse or on any exception while
    /// parsing, so callers must check null.
    /// </summary>
    public static Song ParsedFromData(JSONNode source)
    {
        if (source == null)
        {
            Debug.LogWarning("Something wrong, data invalid");
            return null;
        }

        Song output = new Song();

        try
        {
            // Any exception thrown from here to the end of the loop is caught below and makes the
            // whole song null.
            output.BeatBaseTime = SongParser.BeatBaseTime(source["baseBpm"].AsInt);

            JSONArray paragrahs = source["musics"].AsArray;
            foreach (JSONNode prgh in paragrahs)
            {
                // A paragraph that fails to parse fails the whole song.
                SongParagraph paragraph = SongParagraph.ParsedFromData(prgh);
                if (paragraph == null)
                    return null;
                output.Paragraphs.Add(paragraph);
            }

            return output;
        }
        catch
        {
            Debug.LogWarning("Parse song failed");
            return null;
        }
    }

    /// <summary>
    /// Song length in beats, the sum of paragraph lengths; for paragraphs of 8 and 4 beats it is
    /// 12, and with BeatBaseTime 0.5 LengthInSecond gives 6.
    /// </summary>
    public float Length()
    {
        float length = 0;

        foreach (var para in Paragraphs)
        {
            length += para.Length();
        }

        return length;
    }

    public float LengthInSecond()
    {
        return Length() * BeatBaseTime;
    }

    /// <summary>
    /// A paragraph missing MainLine or SubLine00 ends the check with false at once. Otherwise each
    /// score on each present line is checked, and a bad one clears the result without stopping, so
    /// every bad score before that point is logged. A song with no paragraphs passes.
    /// </summary>
    public bool CheckValidate()
    {
        bool validate = true;

        foreach (var para in Paragraphs)
        {
            if (para.MainLine == null ||
                para.SubLine00 == null)
            {
                Debug.LogWarning("The song must have at least 2 lines");
                return false;
            }

            if (para.MainLine != null)
            {
                foreach (var bar in para.MainLine.SongBars)
                {
                    foreach (var score in bar.BarScores)
                    {
                        // A score that failed to parse is null: it fails the check and is not read.
                        if (score == null)
                        {
                            Debug.LogWarning("Score node null");
                            // The flag is cleared instead of returning so the loop goes on logging
                            // the remaining scores.
                            validate = false;
                        }
                        else if (!SongParser.IsScoreNodeValidated(score.CoreNode))
                        {
                            Debug.LogWarning("Score node unvalid: " + score.CoreNode);
                            validate = false;
                        }
                    }
                }
            }

            if (para.SubLine00 != null)
            {
                foreach (var bar in para.SubLine00.SongBars)
                {
                    foreach (var score in bar.BarScores)
                    {
                        if (score == null)
                        {
                            Debug.LogWarning("Score node null");
                            validate = false;
                        }
                        else if (!SongParser.IsScoreNodeValidated(score.CoreNode))
                        {
                            Debug.LogWarning("Score node unvalid: " + score.CoreNode);
                            validate = false;
                        }
                    }
                }
            }

            if (para.SubLine01 != null)
            {
                foreach (var bar in para.SubLine01.SongBars)
                {
                    foreach (var score in bar.BarScores)
                    {
                        if (score == null)
                        {
                            Debug.LogWarning("Score node null");
                            validate = false;
                        }
                        else if (!SongParser.IsScoreNodeValidated(score.CoreNode))
                        {
                            Debug.LogWarning("Score node unvalid: " + score.CoreNode);
                            validate = false;
                        }
                    }
                }
            }

            if (para.SubLine02 != null)
            {
                foreach (var bar in para.SubLine02.SongBars)
                {
                    foreach (var score in bar.BarScores)
                    {
                        if (score == null)
                        {
                            Debug.LogWarning("Score node null");
                            validate = false;
                        }
                        else if (!SongParser.IsScoreNodeValidated(score.CoreNode))
                        {
                            Debug.LogWarning("Score node unvalid: " + score.CoreNode);
                            validate = false;
                        }
                    }
                }
            }
        }

        return validate;
    }

    public void Play(float speedScale)
    {
        // Killing tweens with the shared id first makes a repeat call restart the song instead of
        // playing over a running one.
        Stop();

        if (!CheckValidate())
        {
            Debug.LogWarning("Song not validate, cannot play !!");
            return;
        }

        // The callbacks start each paragraph and the intervals hold the next one back until this
        // one ends, so paragraphs play one after another.
        Sequence songSequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
        foreach (var para in Paragraphs)
        {
            // A local copy so each callback holds its own paragraph.
            SongParagraph temp = para;
            songSequence.AppendCallback(()=> 
            {
                temp.Play(BeatBaseTime, speedScale); 
            });
            // Wait is beats times BeatBaseTime divided by speedScale; an 8-beat paragraph with
            // BeatBaseTime 0.5 and speedScale 2 waits 2, so a larger speedScale plays faster.
            songSequence.AppendInterval(temp.Length() * BeatBaseTime / speedScale);
        }
    }

    public void Resume()
    {
        // Acts on every tween with the song id, both the song sequence and the line sequences the
        // paragraphs started.
        DOTween.Play(Constant.ACTION_TAG_PLAYING_SONG);
    }

    public void Pause()
    {
        DOTween.Pause(Constant.ACTION_TAG_PLAYING_SONG);
    }

    public void Stop()
    {
        DOTween.Kill(Constant.ACTION_TAG_PLAYING_SONG);
    }
}

/// <summary>
/// 1 Paragraph là 1 đoạn của 1 bài hát, 
/// Gồm 1 MainLine và tối đa 3 SubLine
/// </summary>
public class SongParagraph
{
    public int ID = 0;
    /// <summary>
    /// Read from the JSON but not used for timing; durations come from the scores' lengths.
    /// </summary>
    public float BaseBeats = 0f;

    /// <summary>
    /// MainLine and SubLine00 are required by CheckValidate and Play; SubLine01 and SubLine02 stay
    /// null when absent.
    /// </summary>
    public SongLine MainLine = null;
    public SongLine SubLine00 = null;
    public SongLine SubLine01 = null;
    public SongLine SubLine02 = null;

    public override string ToString()
    {
        string log = string.Empty;

        log += "\tID: " + ID + "\n";
        log += "\tBase Beats: " + BaseBeats + "\n";
        log += "\tLength: " + Length() + "\n";

        if (MainLine != null) log += MainLine.ToString() + "\n";
        else log += "\t\tNOMAINLINE \n";

        if (SubLine00 != null) log += SubLine00.ToString() + "\n";
        else log += "\t\tNOSUBLINE00 \n";

        if (SubLine01 != null) log += SubLine01.ToString() + "\n";
        else log += "\t\tNOSUBLINE01 \n";

        if (SubLine02 != null) log += SubLine02.ToString() + "\n";
        else log += "\t\tNOSUBLINE02 \n";

        log += "-----------------";
        return log;
    }

    public static SongParagraph ParsedFromData(JSONNode source)
    {
        if (source == null)
        {
            Debug.LogWarning("Something wrong, data invalid");
            return null;
        }

        SongParagraph output = new SongParagraph();

        try
        {
            output.ID = source["id"].AsInt;
            output.BaseBeats = source["baseBeats"].AsFloat;

            // With fewer than two lines the paragraph is still returned with all lines null, so
            // the song parses but fails CheckValidate.
            if (source["scores"].AsArray.Count < 2)
            {
                Debug.LogWarning("The song must have at least 2 lines, invalid number, songthing wrong");
                return output;
            }

            string mainLine = source["scores"].AsArray[0];
            string subLine00 = source["scores"].AsArray[1];
            string subLine01 = source["scores"].AsArray[2];
            string subLine02 = source["scores"].AsArray[3];

            // A line string that fails to parse yields a null line here rather than an exception,
            // since SongLine catches its own errors.
            output.MainLine = SongLine.ParsedFromData(mainLine);
            output.SubLine00 = SongLine.ParsedFromData(subLine00);

            // Empty third or fourth entries leave the optional lines null, which Play and the
            // checks treat as no line.
            if (subLine01 != null && subLine01.Length > 0)
                output.SubLine01 = SongLine.ParsedFromData(subLine01);
            if (subLine02 != null && subLine02.Length > 0)
                output.SubLine02 = SongLine.ParsedFromData(subLine02);

            return output;
        }
        catch
        {
            Debug.LogWarning("Parse song paragraph failed");
            return null;
        }
    }

    /// <summary>
    /// Paragraph length is the main line's length, 0 without one; sub lines are assumed to fit
    /// within it.
    /// </summary>
    public float Length()
    {
        float length = 0;
        if (MainLine == null)
            return length;
        foreach (var bar in MainLine.SongBars)
        {
            length += bar.Length();
        }

        return length;
    }

    /// <summary>
    /// Builds one sequence per line, and DOTween starts them at once by default, so the lines run
    /// side by side. Each score calls SongParser.PlayScoreNode, then waits its length times
    /// beatBaseTime divided by speedScale; a 0.5-beat score at 0.6 and speed 1 waits 0.3. Needs
    /// MainLine and SubLine00 set, which Song.Play checks first.
    /// </summary>
    public void Play(float beatBaseTime, float speedScale)
    {
        Sequence mainLineSequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
        Sequence subLine00Sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
        Sequence subLine01Sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
        Sequence subLine02Sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);

        foreach (var bar in MainLine.SongBars)
        {
            foreach (var score in bar.BarScores)
            {
                SongScore tempscore = score;
                // Only the main line passes true to PlayScoreNode; sub lines pass false.
                mainLineSequence.AppendCallback(()=> { SongParser.PlayScoreNode(tempscore.CoreNode, tempscore.Length , beatBaseTime, true, speedScale); });
                mainLineSequence.AppendInterval(tempscore.Length * beatBaseTime / speedScale);
            }
        }

        foreach (var bar in SubLine00.SongBars)
        {
            foreach (var score in bar.BarScores)
            {
                SongScore tempscore = score;
                subLine00Sequence.AppendCallback(()=> { SongParser.PlayScoreNode(tempscore.CoreNode, tempscore.Length , beatBaseTime, false, speedScale); });
                subLine00Sequence.AppendInterval(tempscore.Length * beatBaseTime / speedScale);
            }
        }

        // Sequences for missing optional lines stay empty.
        if (SubLine01 != null)
        {
            foreach (var bar in SubLine01.SongBars)
            {
                foreach (var score in bar.BarScores)
                {
                    SongScore tempscore = score;
                    subLine01Sequence.AppendCallback(()=> { SongParser.PlayScoreNode(tempscore.CoreNode, tempscore.Length , beatBaseTime, false, speedScale); });
                    subLine01Sequence.AppendInterval(tempscore.Length * beatBaseTime / speedScale);
                }
            }
        }

        if (SubLine02 != null)
        {
            foreach (var bar in SubLine02.SongBars)
            {
                foreach (var score in bar.BarScores)
                {
                    SongScore tempscore = score;
                    subLine02Sequence.AppendCallback(()=> { SongParser.PlayScoreNode(tempscore.CoreNode, tempscore.Length , beatBaseTime, false, speedScale); });
                    subLine02Sequence.AppendInterval(tempscore.Length * beatBaseTime / speedScale);
                }
            }
        }
    }
}

/// <summary>
/// Mỗi 1 dòng rhythm là 1 SongLine 
/// </summary>
public class SongLine
{
    public List<SongBar> SongBars = new List<SongBar>();

    public override string ToString()
    {
        string log = string.Empty;
        log += "\t\tSong Bars: " + SongBars.Count + " - Length: " + Length();
        return log;
    }

    public float Length()
    {
        float length = 0;
        foreach (var bar in SongBars)
        {
            length += bar.Length();
        }
        return length;
    }

    public static SongLine ParsedFromData(string source)
    {
        if (source == null )
        {
            Debug.LogWarning("Something wrong, data invalid");
            return null;
        }

        try
        {
            SongLine output = new SongLine();

            char[] delimiterChars = { ';'};

            // Splitting "A,B;C;" on ";" gives "A,B", "C" and an empty piece; empty pieces are
            // skipped, so the line gets two bars.
            var words = source.Split(delimiterChars);
            foreach (string word in words)
            {
                if (word == null || word.Length <= 0)
                {
                    continue;
                }

                // A bar that fails to parse is added as null.
                output.SongBars.Add(SongBar.ParsedFromData(word));
            }

            return output;
        }
        catch
        {
            Debug.LogWarning("Parse song paragraph failed");
            return null;
        }
    }
}

/// <summary>
/// Mỗi 1 dòng nhạc thì có 1 số Bar, mỗi Bar gồm các score được tách nhau bằng dấu ","
/// </summary>
public class SongBar
{
    public List<SongScore> BarScores = new List<SongScore>();

    public override string ToString()
    {
        string log = string.Empty;

        log += "\t\t\tBar Scores: " + BarScores.Count + "\n";
        log += "\t\t\t";
        foreach (var score in BarScores)
        {
            // A null score prints as "null" without the trailing space.
            if (score != null)
                log += score.ToString() + " ";
            else log += "null";
        }

        return log;
    }

    public static SongBar ParsedFromData(string source)
    {
        if (source == null || source.Length <= 0)
        {
            Debug.LogWarning("Something wrong, data invalid: " + source);
            return null;
        }

        try
        {

            char[] delimiterChars = { ',' };
            SongBar output = new SongBar();

            // Splitting "A,,B," on "," gives two empty pieces that are skipped, leaving two
            // scores; a score that fails to parse is kept as null.
            string[] scores = source.Split(delimiterChars);
            foreach (var word in scores)
            {
                if (word == null || word.Length <= 0)
                {
                    continue;
                }
                output.BarScores.Add(SongScore.ParsedFromData(word));
            }

            return output;
        }
        catch
        {
            Debug.LogWarning("Parse song bar failed: " + source);
            return null;
        }
    }

    public float Length()
    {
        float length = 0.0f;

        foreach (var score in BarScores)
        {
            // Null scores count as zero length.
            if (score != null)
                length += score.Length;
        }

        return length;
    }
}

/// <summary>
/// Mỗi tiết nhịp có thể là 1 nốt đơn, hoặc có kèm phần poly được ghi trong dấu "[...]"
/// </summary>
public class SongScore
{
    /// <summary>
    /// "UNK" never survives a successful parse, since both branches below replace it.
    /// </summary>
    public string CoreNode = "UNK";
    public float Length = 0f;

    public static SongScore ParsedFromData(string source)
    {
        if (source == null || source.Length <= 0)
        {
            Debug.LogWarning("Something wrong, data invalid: " + source);
            return null;
        }

        try
        {
            SongScore score = new SongScore();
            if (source.Contains("[") && source.Contains("]"))
            {
                int sIndex = source.IndexOf("[");
                int eIndex = source.IndexOf("]");
                // The block runs from the first "[" to the first "]" inclusive: for "C[xy]" it is
                // "[xy]", CoreNode becomes "C" and the length comes from the block alone. With "]"
                // before "[", the substring length is negative, Substring throws and the score
                // comes back null.
                string polyNode = source.Substring(sIndex, eIndex - sIndex + 1);
                // Replace removes every copy of the block, not just the first.
                score.CoreNode = source.Replace(polyNode, string.Empty);
                score.Length = SongParser.NodeLengthByInBlockAlphaString(polyNode);
            }
            else
            {
                score.CoreNode = source;
                // Without a block the whole text is both the node and the source of its length.
                score.Length = SongParser.EmptyLengthByAlphaString(source);
            }

            return score;
        }
        catch
        {
            Debug.LogWarning("Parse song score failed: " + source);
            return null;
        }
    }

    public override string ToString()
    {
        return "[" + CoreNode + " - " + Length + "]";
    }
}
