/*
 * Holds a tile's song score and plays it: the main score starts at once, and each sub-score waits
 * for its delay in a DOTween sequence tagged with this tile, which StopPlayingScore kills. The
 * length and score getters log and return 0 when the score or its main score is missing.
 */
using DG.Tweening;
using UnityEngine;

public class PianoSoundTile : PianoTile {
    protected GSongScore SongScore;
    protected float BaseBeat;
    protected float BeatBaseTime;
    protected float PeriodLength;
    public bool LastTile;

    public bool IsActived;

	// Use this for initialization
	void Awake () {

	}

    void Start()
    {

    }
	
	// Update is called once per frame
	void Update () {
        
	}

    public float CalculatedBeatLength()
    {
        if(SongScore == null || SongScore.MainScore == null)
        {
            Debug.Log("Something wrong");
            return 0f;
        }
        return SongScore.MainScore.Length;
    }

    public float CalculatedScore()
    {
        if (SongScore == null || SongScore.MainScore == null)
        {
            Debug.Log("Something wrong");
            return 0f;
        }
        // Main score length in units of BaseBeat; length 2 with BaseBeat 0.5 gives 4.
        return SongScore.MainScore.Length / BaseBeat;
    }

    public bool IsEmptyNode()
    {
        // True only when the main core node and every sub-score core node are empty sounds; the
        // first non-empty node returns false.
        if (!SongParser.IsEmptySound(SongScore.MainScore.CoreNode))
            return false;
        foreach (GSubScore subScore in SongScore.SubScores)
            if (!SongParser.IsEmptySound(subScore.Score.CoreNode))
                return false;
        return true;
    }

    public virtual void Active()
    {
        IsActived = true;
    }

    public void PlayTheScore(GSongScore score)
    {
        if (score == null)
        {
            Debug.Log("Something wrong, the song score is null");
            return;
        }
        SongParser.PlayScoreNode(score.MainScore.CoreNode, score.MainScore.Length, BeatBaseTime, true, SingletonMono<Playfield>.Instance.SpeedScale);
        foreach (GSubScore subScore in score.SubScores)
        {
            GSubScore tempscore = subScore;
            Sequence seq = DOTween.Sequence();
            seq.SetId(this);
            // Delay in beats times BeatBaseTime, divided by the speed scale: Delay 2, BeatBaseTime
            // 0.5 and SpeedScale 2 wait 0.5 s.
            seq.AppendInterval(tempscore.Delay * BeatBaseTime / SingletonMono<Playfield>.Instance.SpeedScale);
            seq.AppendCallback(() =>
            {
                SongParser.PlayScoreNode(tempscore.Score.CoreNode, tempscore.Score.Length, BeatBaseTime, false, SingletonMono<Playfield>.Instance.SpeedScale);
            }); 
        }
    }

    public void StopPlayingScore()
    {
        // Removes only tweens whose id is this tile, so sub-scores still waiting never play; false
        // means they are not completed first.
        DOTween.Kill(this, false);
    }

}
