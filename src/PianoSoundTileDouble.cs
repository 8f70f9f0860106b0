/*
 * Handles one half of a paired tile: a tap activates it, plays a score, awards a point and then
 * dims it. The first tile of a pair to be tapped plays its own SongScore at once. The second plays
 * SubSongScore, delayed until the longer of its two scores, in beat time, has passed since the
 * first tap. ActiveTime carries the tap moment between the two tiles, so SetPairTile must link
 * them before play; with a null pair tile, Active only logs a message and plays nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class PianoSoundTileDouble : PianoSoundTile
{
	/// <summary>
	/// Stays at MaxValue until Active stamps the tap time, which the paired tile reads to compute
	/// its delay.
	/// </summary>
	public DateTime ActiveTime = DateTime.MaxValue;

	public Sprite EnabledSprite;

    private PianoSoundTileDouble PairTile;

    private GSongScore SubSongScore;

	void Start()
	{
	}

    void OnDestroy()
    {
    }

	void Update()
	{
		if (!IsActived)
		{
			if (GMath.IsTouchPlatform())
			{
				// Each touch that begins inside the tile's rect in this frame counts as a tap. The
				// guards in OnPointerDown stop repeats.
				for (int i = 0; i < Input.touchCount; ++i)
				{
					Touch theTouch = Input.GetTouch(i);
					if (theTouch.phase == TouchPhase.Began)
					{
						if(RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), theTouch.position, Playfield.GameCamera))
						{
							OnPointerDown();
						}
					}
				}

			}
			else
			{
				if (Input.GetMouseButtonDown(0))
				{
					if(RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, Playfield.GameCamera))
					{
						OnPointerDown();
					}
				}
			}
		}
	}

    public void SetPairTile(PianoSoundTileDouble tile)
    {
        this.PairTile = tile;
    }

    public void SetupWithScore(GSongScore a_score, GSongScore b_score, float baseBeat, float beatBaseTime, float periodLength)
    {
        this.SongScore = a_score;
        this.SubSongScore = b_score;

        BaseBeat = baseBeat;
        BeatBaseTime = beatBaseTime;
        PeriodLength = periodLength;

        // The height is twice the normal height for the longer score. Lengths 4 and 2 with
        // baseBeat 2 and periodLength 100 give 4 / 2 * 100 * 2 = 400.
        SetLength( Mathf.Max(a_score.MainScore.Length,b_score.MainScore.Length) / baseBeat * periodLength * 2);

        if (IsEmptyNode())
        {
            gameObject.SetActive(false);
        }
    }

	public void OnPointerDown()
	{
		if (!UserInteractive)
		{
			return;
		}

		if (!IsActived)
		{
			Active();
		}
	}

	public void OnPointerUp()
	{
		if (!UserInteractive)
		{
			return;
		}
	}

    public override void Active()
    {
        if (!IsActived)
        {
            base.Active();

            SetUserInteractive(false);

            // Stamped before the pair check, so the other tile, tapped later, can measure the
            // elapsed time from this moment.
            ActiveTime = DateTime.Now;

            if (PairTile != null)
            {
                if (!PairTile.IsActived) // b
                {
                    // we need not to wait
                    PlayTheScore(this.SongScore);
                    Playfield.Instance.UserGetSmallScore(1, false);
                }
                else // a
                {
                    // we need to wait for totalSeconds
                    double seconds = (DateTime.Now - PairTile.ActiveTime).TotalSeconds;
                    double wait = (Mathf.Max(this.SongScore.MainScore.Length, this.SubSongScore.MainScore.Length) 
                        * BeatBaseTime / Playfield.Instance.SpeedScale) - seconds;

                    if (wait > 0)
                    {
                        Sequence s = DOTween.Sequence();
                        s.AppendInterval((float)wait);
                        s.AppendCallback(() =>
                        {
                            PlayTheScore(this.SubSongScore);
                            Playfield.Instance.UserGetSmallScore(1, this.LastTile);
                        });
                    }
                    else
                    {
                        // already over
                        PlayTheScore(this.SubSongScore);
                        Playfield.Instance.UserGetSmallScore(1, this.LastTile);
                    }
                }
            }
            else
            {
                Debug.Log("Something wrong, pair tile is null");
            }


            SetStateDisable();
            // The SetLength override added PERIOD_LENGTH_EXTRAS to the root. This call shrinks the
            // root back to the core image height.
            base.SetLength(TileLength);
        }
    }

    void SetStateEnable()
    {
        transform.FindChild("CoreImg").GetComponent<Image>().sprite = EnabledSprite;
    }

    public void SetStateDisable()
    {
        transform.FindChild("CoreImg").GetComponent<Image>().sprite = null;
        // Drops the sprite, shows translucent black, then fades alpha from 0.3 to 0.1 over 0.2 s.
        transform.FindChild("CoreImg").GetComponent<Image>().color = new Color(0, 0, 0, 0.3f);
        transform.FindChild("CoreImg").GetComponent<Image>().DOFade(0.1f, 0.2f);
    }

    public override float TileLength
    {
        get
        {
            return transform.FindChild("CoreImg").GetComponent<RectTransform>().rect.height;
        }
    }

    public override void SetLength(float length)
    {
        base.SetLength(length + Constant.PERIOD_LENGTH_EXTRAS);
        transform.FindChild("CoreImg").GetComponent<RectTransform>().sizeDelta = new Vector2(transform.FindChild("CoreImg").GetComponent<RectTransform>().sizeDelta.x, length);
    }
}
