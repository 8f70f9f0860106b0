using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

// G là viết tắt của global.
// Các class ở đây lưu lại data song đã parse, gom các score của SubLine vào
// đúng node tương ứng trên MainLine kèm độ trễ so với node đó.

/// <summary>
/// GSubScore là sub node phụ chung thời điểm trên Score
/// </summary>
public class GSubScore
{
    public SongScore Score = null;
    public float Delay = 0.0f;
}

/// <summary>
/// GSongScore store tương ứng mỗi node trên dòng MainScore
/// </summary>
public class GSongScore
{
    public SongScore MainScore = null;
    public List<GSubScore> SubScores = new List<GSubScore>();
}

/// <summary>
/// GTempStick là 1 node phách đơn thuần
/// </summary>
public class GTempStick
{
    public SongScore Score = null;
    /// <summary>
    /// Start time in beats from the start of its own sub line.
    /// </summary>
    public float PeriodStick = 0;
}

/// <summary>
/// GSongParagraph là phần tử level trên GSongScore (node) , 
/// </summary>
public class GSongParagraph
{
    public int ID = 0;
    public float BaseBeats = 0f;
    public List<GSongScore> Nodes = new List<GSongScore>();
    private float MLength = 0;

    /// <summary>
    /// Parse data subscore sticks to 1 list nhầm chia lại theo khoảng độ dài 
    /// </summary>
    public static List<GTempStick> SubScoreSticks(SongParagraph source)
    {
        List<GTempStick> sticks = new List<GTempStick>();
        float currentTiming = 0;
        foreach (var bar in source.SubLine00.SongBars)
        {
            foreach (var score in bar.BarScores)
            {
                GTempStick stick = new GTempStick();
                stick.Score = score;
                stick.PeriodStick = currentTiming;
                currentTiming += score.Length;
                sticks.Add(stick);
            }
        }

        if (source.SubLine01 != null)
        {
            currentTiming = 0;
            foreach (var bar in source.SubLine01.SongBars)
            {
                foreach (var score in bar.BarScores)
                {
                    GTempStick stick = new GTempStick();
                    stick.Score = score;
                    stick.PeriodStick = currentTiming;
                    currentTiming += score.Length;
                    sticks.Add(stick);
                }
            }
        }

        if (source.SubLine02 != null)
        {
            currentTiming = 0;
            foreach (var bar in source.SubLine02.SongBars)
            {
                foreach (var score in bar.BarScores)
                {
                    GTempStick stick = new GTempStick();
                    stick.Score = score;
                    stick.PeriodStick = currentTiming;
                    currentTiming += score.Length;
                    sticks.Add(stick);
                }
            }
        }


        // List.Sort is not stable, so sticks at the same time may swap order.
        sticks.Sort((x, y) => x.PeriodStick.CompareTo(y.PeriodStick));
        return sticks;
    }

    /// <summary>
    /// Tính lại timing tương ứng từng node theo list sub node
    /// </summary>
    public static GSongParagraph ParseFromParagraph(SongParagraph source)
    {
        GSongParagraph gSongParagraph = new GSongParagraph();
        gSongParagraph.ID = source.ID;
        gSongParagraph.BaseBeats = source.BaseBeats;
        gSongParagraph.MLength = source.Length();

        var sticks = SubScoreSticks(source);
        float timing = 0f;
        int currentIndexStick = 0;
        foreach (var bar in source.MainLine.SongBars)
        {
            foreach (var score in bar.BarScores)
            {
                GSongScore gSongScore = new GSongScore();
                gSongScore.MainScore = score;
                // The index moves past matched sticks to skip them next time; since the list is
                // sorted, matches follow in order from it.
                for (int i = currentIndexStick; i < sticks.Count; i++)
                {
                    var stick = sticks[i];
                    // Sticks beyond the main line's end match no note and are dropped.
                    if (stick.PeriodStick >= timing && stick.PeriodStick < timing + score.Length)
                    {
                        GSubScore subscore = new GSubScore();
                        subscore.Score = stick.Score;
                        subscore.Delay = stick.PeriodStick - timing;
                        gSongScore.SubScores.Add(subscore);
                        currentIndexStick++;
                    }
                }

                timing += score.Length;
                gSongParagraph.Nodes.Add(gSongScore);
            }
        }

        return gSongParagraph;
    }

    /// <summary>
    /// Cached main line length, in beats.
    /// </summary>
    public float Length()
    {
        return MLength;
    }
}

/// <summary>
/// Gồm nhiều đoạn, là 1 toàn bộ bản nhạc global
/// </summary>
public class GSong
{
    public float BeatBaseTime;
    public List<GSongParagraph> Paragraphs = new List<GSongParagraph>();

    public static GSong ParseFromSong(Song source)
    {
        GSong gSong = new GSong();
        gSong.BeatBaseTime = source.BeatBaseTime;
        foreach (var paragraph in source.Paragraphs)
        {
            gSong.Paragraphs.Add(GSongParagraph.ParseFromParagraph(paragraph));
        }

        return gSong;
    }

    public float Length()
    {
        float length = 0;

        foreach (var para in Paragraphs)
        {
            length += para.Length();
        }

        return length;
    }
}
