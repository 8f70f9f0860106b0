/*
 * Turns song text into Song objects, turns single-letter symbols into rest and note lengths,
 * checks that a score's sounds are loaded, and plays scores through SoundManager. ENCRYPT must run
 * first, because every lookup compares against the symbols it loads. A simple score is one sound,
 * or several joined by '.' that play together. A complex score has parts joined by one separator
 * symbol; they play in turn on a DOTween sequence whose step comes from note length and beat time.
 * Validation and playback test separators in the same order, so both split a score the same way.
 */
using SimpleJSON;
using UnityEngine;
using DG.Tweening;

public class SongParser
{
    /// <summary>
    /// Rest symbols: EmptyLengthByAlphaChar maps A through H to 8, 4, 2, 1, 0.5, 0.25, 0.125 and 0.
    /// Only ENCRYPT sets them.
    /// </summary>
    public static char EMPTY_CHAR_A;
    public static char EMPTY_CHAR_B;
    public static char EMPTY_CHAR_C;
    public static char EMPTY_CHAR_D;
    public static char EMPTY_CHAR_E;
    public static char EMPTY_CHAR_F;
    public static char EMPTY_CHAR_G;
    public static char EMPTY_CHAR_H;

    /// <summary>
    /// Note length symbols: NodeLengthByAlphaChar maps A through H to 8, 4, 2, 1, 0.5, 0.25, 0.125
    /// and 0.075.
    /// </summary>
    public static char LENGTH_CHAR_A;
    public static char LENGTH_CHAR_B;
    public static char LENGTH_CHAR_C;
    public static char LENGTH_CHAR_D;
    public static char LENGTH_CHAR_E;
    public static char LENGTH_CHAR_F;
    public static char LENGTH_CHAR_G;
    public static char LENGTH_CHAR_H;

    /// <summary>
    /// Separator symbols for complex scores; each STRI field holds the same symbol as a string so
    /// string.Contains can test for it.
    /// </summary>
    public static char COMPLEX_CHAR_A;
    public static char COMPLEX_CHAR_B;
    public static char COMPLEX_CHAR_C;
    public static char COMPLEX_CHAR_D;
    public static char COMPLEX_CHAR_E;
    public static char COMPLEX_CHAR_F;
    public static char COMPLEX_CHAR_G;

    /// <summary>
    /// Letters a rest-only sound name may contain; IsEmptySound checks each letter against this
    /// set.
    /// </summary>
    public static string AVAILABLE_EMPTY_LETTERS = string.Empty;

    public static string COMPLEX_STRI_A = string.Empty;
    public static string COMPLEX_STRI_B = string.Empty;
    public static string COMPLEX_STRI_C = string.Empty;
    public static string COMPLEX_STRI_D = string.Empty;
    public static string COMPLEX_STRI_E = string.Empty;
    public static string COMPLEX_STRI_F = string.Empty;
    public static string COMPLEX_STRI_G = string.Empty;

    /// <summary>
    /// Reports whether ENCRYPT has been called; ENCRYPT sets it at its start.
    /// </summary>
    private static bool _ENCRYPTED = false;
    public static bool ENCRYPTED { get { return _ENCRYPTED; } }
    public static void ENCRYPT()
    {
        Debug.Log("Now begin encrypt");
        _ENCRYPTED = true;
        // Reads the Private/ENCRYPT text resource as space-separated tokens. There must be at
        // least 24 tokens, and each token used by its first char must be non-empty, or the
        // indexing below throws. Tokens 0 to 7 give rest symbols, 8 to 15 give note-length
        // symbols, 16 is kept whole, and 17 to 23 give separators.
        var DATA = Resources.Load<TextAsset>("Private/ENCRYPT").ToString().Split(' ');
        EMPTY_CHAR_A = DATA[0][0];
        EMPTY_CHAR_B = DATA[1][0];
        EMPTY_CHAR_C = DATA[2][0];
        EMPTY_CHAR_D = DATA[3][0];
        EMPTY_CHAR_E = DATA[4][0];
        EMPTY_CHAR_F = DATA[5][0];
        EMPTY_CHAR_G = DATA[6][0];
        EMPTY_CHAR_H = DATA[7][0];
        LENGTH_CHAR_A = DATA[8][0];
        LENGTH_CHAR_B = DATA[9][0];
        LENGTH_CHAR_C = DATA[10][0];
        LENGTH_CHAR_D = DATA[11][0];
        LENGTH_CHAR_E = DATA[12][0];
        LENGTH_CHAR_F = DATA[13][0];
        LENGTH_CHAR_G = DATA[14][0];
        LENGTH_CHAR_H = DATA[15][0];
        AVAILABLE_EMPTY_LETTERS = DATA[16];
        COMPLEX_CHAR_A = DATA[17][0];
        COMPLEX_STRI_A = COMPLEX_CHAR_A.ToString();
        COMPLEX_CHAR_B = DATA[18][0];
        COMPLEX_STRI_B = COMPLEX_CHAR_B.ToString();
        COMPLEX_CHAR_C = DATA[19][0];
        COMPLEX_STRI_C = COMPLEX_CHAR_C.ToString();
        COMPLEX_CHAR_D = DATA[20][0];
        COMPLEX_STRI_D = COMPLEX_CHAR_D.ToString();
        COMPLEX_CHAR_E = DATA[21][0];
        COMPLEX_STRI_E = COMPLEX_CHAR_E.ToString();
        COMPLEX_CHAR_F = DATA[22][0];
        COMPLEX_STRI_F = COMPLEX_CHAR_F.ToString();
        COMPLEX_CHAR_G = DATA[23][0];
        COMPLEX_STRI_G = COMPLEX_CHAR_G.ToString();
    }

    /// <summary>
    /// Seconds per beat, 60 / bpm: 120 bpm gives 0.5. A bpm of 0 gives float infinity rather than
    /// an exception.
    /// </summary>
    public static float BeatBaseTime(float baseBpm)
    {
        return 60f / baseBpm;
    }

    /// <summary>
    /// Sums the rest length of each char: the A then B rest symbols give 8 + 4 = 12. A total of 0
    /// or less, such as from only H symbols, is logged and returned as float.MaxValue, the same
    /// value as for an unknown symbol.
    /// </summary>
    public static float EmptyLengthByAlphaString(string str)
    {
        float result = 0;
        foreach (var c in str)
        {
            result += EmptyLengthByAlphaChar(c);   
        }
        if (result > 0) return result;
        Debug.Log("Empty symbol not found: " + str);
        return float.MaxValue;
    }

    /// <summary>
    /// Tests the rest symbols in order and returns on the first match. If ENCRYPT loaded two equal
    /// symbols, the earlier and larger length wins. An unknown char logs and returns
    /// float.MaxValue.
    /// </summary>
    public static float EmptyLengthByAlphaChar(char symbol)
    {
        if (symbol == EMPTY_CHAR_A) return 8;
        else if (symbol == EMPTY_CHAR_B) return 4;
        else if (symbol == EMPTY_CHAR_C) return 2;
        else if (symbol == EMPTY_CHAR_D) return 1;
        else if (symbol == EMPTY_CHAR_E) return 0.5f;
        else if (symbol == EMPTY_CHAR_F) return 0.25f;
        else if (symbol == EMPTY_CHAR_G) return 0.125f;
        else if (symbol == EMPTY_CHAR_H) return 0f;
        Debug.Log("EmptyLengthByAlphaChar: Something wrong, not regconized character " + symbol);
        return float.MaxValue;
    }

    /// <summary>
    /// Same scheme as the rest lookup, but H gives 0.075 instead of 0, and an unknown char logs a
    /// warning.
    /// </summary>
    public static float NodeLengthByAlphaChar(char symbol)
    {
        if (symbol == LENGTH_CHAR_A) return 8;
        else if (symbol == LENGTH_CHAR_B) return 4;
        else if (symbol == LENGTH_CHAR_C) return 2;
        else if (symbol == LENGTH_CHAR_D) return 1;
        else if (symbol == LENGTH_CHAR_E) return 0.5f;
        else if (symbol == LENGTH_CHAR_F) return 0.25f;
        else if (symbol == LENGTH_CHAR_G) return 0.125f;
        else if (symbol == LENGTH_CHAR_H) return 0.075f;
        Debug.LogWarning("NodeLengthByAlphaChar: Something wrong, not regconized character " + symbol);
        return float.MaxValue;
    }

    /// <summary>
    /// Sums the note lengths. Null or empty input gives 0, unlike the rest version, which never
    /// returns 0. One unknown char adds float.MaxValue, so the total becomes that huge value.
    /// </summary>
    public static float NodeLengthByAlphaString(string str)
    {
        try
        {
            float result = 0;
            if (str != null)
            {
                foreach (char c in str)
                {
                    result += NodeLengthByAlphaChar(c);
                }
            }
            return result;
        }
        catch
        {
            return float.MaxValue;
        }
    }

    /// <summary>
    /// Removes every '[' and ']' and then sums as above; for example, "[AB]" is summed as "AB".
    /// Null input returns float.MaxValue here rather than 0.
    /// </summary>
    public static float NodeLengthByInBlockAlphaString(string str)
    {
        try
        {
            if (str != null)
            {
                str = str.Replace("[", string.Empty);
                str = str.Replace("]", string.Empty);
                return NodeLengthByAlphaString(str);
            }
            return float.MaxValue;
        }
        catch
        {
            return float.MaxValue;
        }
    }

    /// <summary>
    /// Cleans raw song text before JSON parsing. It first removes each of "0&lt;" through "8&lt;",
    /// then every '&gt;' that is left. Example: "3&lt;ab&gt;" becomes "ab".
    /// </summary>
    public static string ResampleSongData(string songSource)
    {
        for (int i = 0; i < 9; i++)
        {
            songSource = songSource.Replace(i + "<", string.Empty);
        }
        songSource = songSource.Replace(">", string.Empty);
        return songSource;
    }
    /// <summary>
    /// A null asset logs and returns null, and callers must handle that. Otherwise the cleaned text
    /// goes through SimpleJSON and then Song.ParsedFromData.
    /// </summary>
    public static Song ParseSong(TextAsset songSource)
    {
        if (songSource == null)
        {
            Debug.Log("Source not found");
            return null;
        }
        return Song.ParsedFromData(JSON.Parse(ResampleSongData(songSource.text)));
    }

    /// <summary>
    /// Loads a TextAsset by Resources path; a missing asset reaches the null branch above.
    /// </summary>
    public static Song ParseSong(string songName)
    {
        return ParseSong(Resources.Load<TextAsset>(songName));
    }

    /// <summary>
    /// True when SoundManager loaded the clip for this name, and names made only of rest letters
    /// are checked as "empty". The key has the same form that PlayMainBoard and PlaySubBoard build,
    /// so a name that passes here is found when played.
    /// </summary>
    public static bool IsSoundValidated(string score)
    {
        if (IsEmptySound(score)) score = "empty";
        return Singleton<SoundManager>.Instance.LoadedSoundData.ContainsKey("Audio/Music/" + score + ".mp3");
    }

    /// <summary>
    /// True when every letter is in AVAILABLE_EMPTY_LETTERS. Callers then swap the name for "empty"
    /// before lookup or playback.
    /// </summary>
    public static bool IsEmptySound(string sound)
    {
        foreach (var letter in sound)
        {
            if (!AVAILABLE_EMPTY_LETTERS.Contains(letter.ToString())) return false;
        }
        return true;
    }

    /// <summary>
    /// main selects the main-board or sub-board volume in SoundManager. Both go through
    /// PlaySoundName, which returns without playing while muted.
    /// </summary>
    public static void PlaySoundName(string score, bool main)
    {
        if (SongParser.IsEmptySound(score)) score = "empty";
        if (main)
        {
            Singleton<SoundManager>.Instance.PlayMainBoard(score);
        }
        else
        {
            Singleton<SoundManager>.Instance.PlaySubBoard(score);
        }   
    }

    /// <summary>
    /// Removes parentheses, then splits on the first separator found, testing in the order A, D, B,
    /// C, E, F, G; every part must pass IsSimpleNodeValidated. A second kind of separator stays
    /// inside the parts, and the simple check rejects it, so a score that mixes separators fails. A
    /// score with no separator returns false.
    /// </summary>
    public static bool IsComplexNodeValidated(string score)
    {
        score = score.Replace("(", string.Empty);
        score = score.Replace(")", string.Empty);
        var result = true;
        if (score.Contains(COMPLEX_STRI_A))
        {
            var charSplit = new char[]{ COMPLEX_CHAR_A };
            var subScores = score.Split(charSplit);
            foreach (var s in subScores)
            {
                result &= IsSimpleNodeValidated(s);
            }
            return result;
        }
        else if (score.Contains(COMPLEX_STRI_D))
        {
            var charSplit = new char[] { COMPLEX_CHAR_D };
            var subScores = score.Split(charSplit);
            foreach (var s in subScores)
            {
                result &= IsSimpleNodeValidated(s);
            }
            return result;
        }
        else if (score.Contains(COMPLEX_STRI_B))
        {
            var charSplit = new char[] { COMPLEX_CHAR_B };
            var subScores = score.Split(charSplit);
            foreach (var s in subScores)
            {
                result &= IsSimpleNodeValidated(s);
            }
            return result;
        }
        else if (score.Contains(COMPLEX_STRI_C))
        {
            var charSplit = new char[] { COMPLEX_CHAR_C };
            var subScores = score.Split(charSplit);
            foreach (var s in subScores)
            {
                result &= IsSimpleNodeValidated(s);
            }
            return result;
        }
        else if (score.Contains(COMPLEX_STRI_E))
        {
            var charSplit = new char[] { COMPLEX_CHAR_E };
            var subScores = score.Split(charSplit);
            foreach (var s in subScores)
            {
                result &= IsSimpleNodeValidated(s);
            }
            return result;
        }
        else if (score.Contains(COMPLEX_STRI_F))
        {
            var charSplit = new char[] { COMPLEX_CHAR_F };
            var subScores = score.Split(charSplit);
            foreach (var s in subScores)
            {
                result &= IsSimpleNodeValidated(s);
            }
            return result;
        }
        else if (score.Contains(COMPLEX_STRI_G))
        {
            var charSplit = new char[] { COMPLEX_CHAR_G };
            var subScores = score.Split(charSplit);
            foreach (var s in subScores)
            {
                result &= IsSimpleNodeValidated(s);
            }
            return result;
        }

        return false;
    }

    /// <summary>
    /// Rejects any separator, removes parentheses, then splits on '.' for sounds that play
    /// together. For example, "x.y" passes only if both x and y are loaded sounds.
    /// </summary>
    public static bool IsSimpleNodeValidated(string score)
    {
        if (score.Contains(COMPLEX_STRI_A) || score.Contains(COMPLEX_STRI_B) || score.Contains(COMPLEX_STRI_C) || score.Contains(COMPLEX_STRI_D) || score.Contains(COMPLEX_STRI_E) || score.Contains(COMPLEX_STRI_F) || score.Contains(COMPLEX_STRI_G))
        {
            Debug.LogWarning("Something wrong, this is a complex node: " + score);
            return false;
        }
        score = score.Replace("(", string.Empty);
        score = score.Replace(")", string.Empty);
        if (score.Contains("."))
        {
            char[] charSplit = { '.' };
            var subScores = score.Split(charSplit);
            var result = true;
            foreach (var s in subScores)
            {
                result &= IsSoundValidated(s);
            }
            return result;
        }
        else
        {
            return IsSoundValidated(score);
        }

    }

    /// <summary>
    /// Sends the score to the complex check if any separator symbol appears anywhere in it,
    /// otherwise to the simple check.
    /// </summary>
    public static bool IsScoreNodeValidated(string score)
    {
        if (score.Contains(COMPLEX_STRI_A) || score.Contains(COMPLEX_STRI_B) || score.Contains(COMPLEX_STRI_C) || score.Contains(COMPLEX_STRI_D) || score.Contains(COMPLEX_STRI_E) || score.Contains(COMPLEX_STRI_F) || score.Contains(COMPLEX_STRI_G))
        {
            return IsComplexNodeValidated(score);
        }
        else
        {
            return IsSimpleNodeValidated(score);
        }
    }

    /// <summary>
    /// Plays each '.'-joined sound right away in this one call, so they all start together. A
    /// separator here only logs and plays nothing, because timed playback belongs to
    /// PlayComplexNode.
    /// </summary>
    public static void PlaySimpleNode(string score, bool main)
    {
        if (score.Contains(COMPLEX_STRI_A) || score.Contains(COMPLEX_STRI_B) || score.Contains(COMPLEX_STRI_C) || score.Contains(COMPLEX_STRI_D) || score.Contains(COMPLEX_STRI_E) || score.Contains(COMPLEX_STRI_F) || score.Contains(COMPLEX_STRI_G))
        {
            Debug.LogWarning("Something wrong, this is a complex node: " + score);
            return;
        }
        score = score.Replace("(", string.Empty);
        score = score.Replace(")", string.Empty);
        if (score.Contains("."))
        {
            char[] charSplit = { '.' };
            var subScores = score.Split(charSplit);
            foreach (var s in subScores)
            {
                PlaySoundName(s, main);
            }
        }
        else
        {
            PlaySoundName(score, main);
        }
    }

    /// <summary>
    /// Splits a score on its first-found separator, in the same order as IsComplexNodeValidated.
    /// Each part goes onto a new DOTween sequence as a callback that plays it, followed by a wait.
    /// Every sequence carries the Constant.ACTION_TAG_PLAYING_SONG id, so DOTween operations by
    /// that id reach it. The method returns at once and the sounds come later; a score with no
    /// separator queues nothing.
    /// </summary>
    public static void PlayComplexNode(string score, float length, float beatBaseTime, bool main, float speedScale)
    {
        score = score.Replace("(", string.Empty);
        score = score.Replace(")", string.Empty);
        if (score.Contains(COMPLEX_STRI_A))
        {
            var charSplit = new char[] { COMPLEX_CHAR_A };
            var subScores = score.Split(charSplit);
            var sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
            foreach (var s in subScores)
            {
                // Each part gets its own copy of the loop variable, so each callback plays the
                // part it was queued for.
                var temp = s;
                sequence.AppendCallback(() => { PlaySimpleNode(temp, main); });
                // Each part waits length*beatBaseTime/4, scaled down by speedScale. Example: length
                // 1, beatBaseTime 0.5, speed 1 gives 0.125 s. B and E use /8 and C uses /16, so
                // their parts come faster.
                sequence.AppendInterval(length * beatBaseTime / 4 / speedScale);
            }
        }
        else if (score.Contains(COMPLEX_STRI_D))
        {
            var charSplit = new char[] { COMPLEX_CHAR_D };
            var subScores = score.Split(charSplit);
            var sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
            foreach (var s in subScores)
            {
                var temp = s;
                sequence.AppendCallback(() => { PlaySimpleNode(temp, main); });
                // D uses the same quarter step as A.
                sequence.AppendInterval(length * beatBaseTime / 4 / speedScale);
            }
        }
        else if (score.Contains(COMPLEX_STRI_B))
        {
            var charSplit = new char[] { COMPLEX_CHAR_B };
            var subScores = score.Split(charSplit);
            var sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
            foreach (var s in subScores)
            {
                var temp = s;
                sequence.AppendCallback(() => { PlaySimpleNode(temp, main); });
                sequence.AppendInterval(length * beatBaseTime / 8 / speedScale);
            }
        }
        else if (score.Contains(COMPLEX_STRI_C))
        {
            var charSplit = new char[] { COMPLEX_CHAR_C };
            var subScores = score.Split(charSplit);
            var sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
            foreach (var s in subScores)
            {
                var temp = s;
                sequence.AppendCallback(() => { PlaySimpleNode(temp, main); });
                sequence.AppendInterval(length * beatBaseTime / 16 / speedScale);
            }
        }
        else if (score.Contains(COMPLEX_STRI_E))
        {
            var charSplit = new char[] { COMPLEX_CHAR_E };
            var subScores = score.Split(charSplit);
            var sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
            foreach (var s in subScores)
            {
                var temp = s;
                sequence.AppendCallback(() => { PlaySimpleNode(temp, main); });
                sequence.AppendInterval(length * beatBaseTime / 8 / speedScale);
            }
        }
        else if (score.Contains(COMPLEX_STRI_F))
        {
            // F and G repeat the whole pattern. Example: length 1, beatBaseTime 0.5 gives stride
            // 0.125 and 1/0.125/2 = 4 passes, each step lasting 0.0625/speedScale. A fractional
            // count rounds up, because i < 3.5 still runs i = 3.
            var stride = beatBaseTime / 4f;
            var milestoneForAQuater = length / stride / 2;
            var charSplit = new char[] { COMPLEX_CHAR_F };
            var sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
            for (int i = 0; i < milestoneForAQuater; i++)
            {
                // The split is redone on every pass, and each pass plays all parts again in order.
                // For example, two parts over four passes give eight callbacks.
                var subScores = score.Split(charSplit);
                foreach (var s in subScores)
                {
                    var temp = s;
                    sequence.AppendCallback(() => { PlaySimpleNode(temp, main); });
                    sequence.AppendInterval(stride / 2 / speedScale);
                }
            }
        }
        else if (score.Contains(COMPLEX_STRI_G))
        {
            // G repeats the F pattern with its own separator, computing the stride and the number
            // of passes the same way.
            var stride = beatBaseTime / 4f;
            var milestoneForAQuater = length / stride / 2;
            var charSplit = new char[] { COMPLEX_CHAR_G };
            var sequence = DOTween.Sequence().SetId(Constant.ACTION_TAG_PLAYING_SONG);
            for (int i = 0; i < milestoneForAQuater; i++)
            {
                var subScores = score.Split(charSplit);
                foreach (var s in subScores)
                {
                    var temp = s;
                    sequence.AppendCallback(() => { PlaySimpleNode(temp, main); });
                    sequence.AppendInterval(stride / 2 / speedScale);
                }
            }
        }
    }

    /// <summary>
    /// Entry point for playback: complex scores go to the timed sequence, and simple ones play at
    /// once.
    /// </summary>
    public static void PlayScoreNode(string score, float length, float beatBaseTime, bool main, float speedScale)
    {
        if (score.Contains(COMPLEX_STRI_A) || score.Contains(COMPLEX_STRI_B) || score.Contains(COMPLEX_STRI_C) || score.Contains(COMPLEX_STRI_D) || score.Contains(COMPLEX_STRI_E) || score.Contains(COMPLEX_STRI_F) || score.Contains(COMPLEX_STRI_G))
        {
            PlayComplexNode(score, length, beatBaseTime, main, speedScale);
        }
        else
        {
            PlaySimpleNode(score, main);
        }
    }
}
