/*
 * Drives a hold tile: a press near the bottom starts the score and a breaker bar, and releasing
 * the press stops the sound. The breaker runs from the bottom edge to the press point, which is
 * re-projected each frame. Stars placed along the tile by sub-score delay are bumped for a point
 * each when the breaker reaches them. When the press point passes the top, the hold ends with a
 * big score and the sound keeps playing. Touches are tracked by finger ID, so only the finger that
 * started the press can release it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class PianoSoundTileLong : PianoSoundTile
{
	public bool IsPressing = false;
	public Image TheBreaker;
    public Image TheDark;
	public Text TheScore;
	public LongTileStar TheStarModel;
	public LongTileStarEffect StarEffectModel;
    public GameObject StarEffectStick;
	private List<LongTileStar> Stars = new List<LongTileStar>();

	/// <summary>
	/// Screen point of the initial press. Update re-projects this same point into the tile each
	/// frame instead of following the finger.
	/// </summary>
	private Vector2 GenBreakerScreenPos = Vector2.zero;

	/// <summary>
	/// Finger that touched the tile, or -1 when there is none. Only its Ended or Canceled phase
	/// releases the press.
	/// </summary>
	private int touchID = -1;

	void Start()
	{
		SetStateStartUp();
	}

	public void SetupWithScore(GSongScore score, float baseBeat, float beatBaseTime, float periodLength)
	{
		this.SongScore = score;

		BaseBeat = baseBeat;
		BeatBaseTime = beatBaseTime;
		PeriodLength = periodLength;

		SetLength(score.MainScore.Length / baseBeat * periodLength);

		if (IsEmptyNode())
		{
			gameObject.SetActive(false);
		}
	}

    public void OnPointerDown(Vector2 screenPos)
    {
        if (!UserInteractive)
        {
            return;
        }

        if (!IsActived)
        {
            Vector2 localPos = Vector2.zero;
            // Only presses in a band at the bottom start the hold. With TileLength 400,
            // PeriodLength 100 and a ratio of 0.5, the limit is -(200 - 50) = -150. With a centred
            // pivot, that means within 50 units of the bottom edge.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), screenPos, Playfield.GameCamera, out localPos)
                && localPos.y < -(TileLength / 2 - PeriodLength * Constant.PRESS_ON_DELTA_RATIO))
            {
                Active();
                GenBreakerAtScreenPos(screenPos);
                // Stars are laid out from the press point shifted by PRESS_EFFECT_DELTA, the same
                // offset SetupBreaker applies. The star positions and the breaker end that Update
                // compares against them therefore share one offset.
                GenerateSubScoreStars(new Vector2(0, localPos.y + Constant.PRESS_EFFECT_DELTA));
            }
        }

    }
    private void GenBreakerAtScreenPos(Vector2 screenPos)
    {
        TheBreaker.gameObject.SetActive(true);
        GenBreakerScreenPos = screenPos;
        SetupBreaker(screenPos);
    }

    public Vector2 SetupBreaker(Vector2 screenPos)
    {
        Vector2 localPos = Vector2.zero;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), screenPos, Playfield.GameCamera, out localPos))
        {
            localPos = new Vector2(0, localPos.y + Constant.PRESS_EFFECT_DELTA);
            Vector2 old = TheBreaker.GetComponent<RectTransform>().sizeDelta;
            // The height runs from the bottom edge to the shifted press point. TileLength 400 and
            // a shifted y of -50 give 200 - 50 = 150.
            TheBreaker.GetComponent<RectTransform>().sizeDelta = new Vector2(old.x, TileLength / 2 + localPos.y);
        }

        return localPos;
    }
	public void OnPointerUp()
	{
		if (!UserInteractive)
		{
			return;
		}

		if (IsPressing)
		{
			StopPressing(true);
		}
	}

    public void StopPressing(bool stopSound)
    {
        if (IsPressing)
        {
            IsPressing = false;
            SetStateDisable();
            if (stopSound)
            {
                // Update passes false when the hold reaches the top, so the finished note keeps
                // sounding.
                StopPlayingScore();
            }
        }
    }

	public override void Active ()
	{
		// UserInteractive stays on here, unlike in the short tile; OnPointerUp needs it to stay on
		// in order to reach StopPressing on release.
		if (!IsActived)
		{
			base.Active();

			PlayTheScore(this.SongScore);
			SetStatePressing();
			IsPressing = true;
            Playfield.Instance.UserGetSmallScore(1, false);
            base.SetLength(TileLength);
		}
	}

	void SetStateStartUp()
	{
		TheDark.gameObject.SetActive(true);
		TheBreaker.gameObject.SetActive(false);
		// The star model stays hidden as a template, and GenerateSubScoreStars activates its
		// clones.
		TheStarModel.gameObject.SetActive(false);
		TheScore.gameObject.SetActive(false);
	}

    public void SetStateDisable()
    {
        transform.FindChild("CoreImg").GetComponent<Image>().sprite = null;
        transform.FindChild("CoreImg").GetComponent<Image>().color = new Color(0, 0, 0, 0.3f);
        transform.FindChild("CoreImg").GetComponent<Image>().DOFade(0.1f, 0.2f);

        TheDark.gameObject.SetActive(false);
        TheBreaker.gameObject.SetActive(false);

        foreach (LongTileStar star in Stars)
        {
            star.gameObject.SetActive(false);
        }
    }

	void SetStatePressing()
	{
        TheDark.gameObject.SetActive(false);
        TheBreaker.gameObject.SetActive(true);
	}
	void GenerateSubScoreStars(Vector2 fromLocalPos)
	{
		if (SongScore == null)
		{
			Debug.Log("Something wrong, the song score is null");
			return;
		}

		foreach (GSubScore subscore in SongScore.SubScores)
		{
			// Delay in beats is scaled by PeriodLength per BaseBeat. A press at y -150 with
			// PeriodLength 100, BaseBeat 2 and Delay 1 places the star at -100.
			Vector2 localPosition = fromLocalPos + Vector2.up * PeriodLength * subscore.Delay / BaseBeat ;
			// Sub-scores with zero delay, and stars that would fall within PRESS_FINISH_DELTA of
			// the top, are skipped.
			if (subscore.Delay > 0 && localPosition.y <= (TileLength / 2 - Constant.PRESS_FINISH_DELTA))
			{
				LongTileStar star = Instantiate<LongTileStar>(TheStarModel);
				star.transform.SetParent(TheStarModel.transform.parent, false);
				star.transform.localPosition = localPosition;
				star.gameObject.SetActive(true);
				Stars.Add(star);
			}
		}
	}

    void GenBreakerStarEffect()
    {
        LongTileStarEffect star = Instantiate<LongTileStarEffect>(StarEffectModel);
        star.transform.SetParent(StarEffectStick.transform, false);
        star.transform.localPosition = Vector2.zero;
    }

    void GenBreakerStarEnd()
    {
        LongTileStarEffect star = Instantiate<LongTileStarEffect>(StarEffectModel);
        star.transform.SetParent(transform, false);
        star.transform.localPosition = new Vector2(0, TileLength / 2);
    }
	void GenFinalExtraScore(int score)
	{
		TheScore.gameObject.SetActive(true);
		TheScore.text = "+" + score.ToString();
		// Completing any running fade first keeps it from overriding the blue reset below.
		TheScore.DOKill(true);
		TheScore.color = Color.blue;
		TheScore.DOFade(0, Constant.SCORE_FADING_TIME);

	}
	
    void OnDestroy()
    {
    }

	void Update()
	{
		if (IsPressing)
		{
			Vector2 localPos = SetupBreaker(GenBreakerScreenPos);

			// The press point has passed the top edge, so the hold is finished and scored through
			// CalculatedScore, truncated to an int.
			if (localPos.y > TileLength / 2)
			{
				StopPressing(false);
				float score = CalculatedScore();
				GenFinalExtraScore((int)score);
				Playfield.Instance.UserGetBigScore((int)score, this.LastTile);
			}

			if (Stars.Count > 0)
			{
				foreach (LongTileStar star in Stars)
				{
					if (!star.Bumped)
					{
						// A star is reached once the breaker's end is at or above it.
						if (star.GetComponent<RectTransform>().localPosition.y <= localPos.y)
						{
							star.Bump();
							GenBreakerStarEffect();
                            Playfield.Instance.UserGetSmallScore(1, false);
						}
					}
				}
			}
		}

        // Handling with User interaction
		if (!IsActived)
		{
			if (GMath.IsTouchPlatform())
			{
				for (int i = 0; i < Input.touchCount; ++i)
				{
					Touch theTouch = Input.GetTouch(i);
					// Handling with tapTap event
					if (theTouch.phase == TouchPhase.Began)
					{
						if(RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), theTouch.position, Playfield.GameCamera))
						{
							OnPointerDown(theTouch.position);
                            // Recorded for any touch inside the rect, even one that OnPointerDown
                            // rejects because it lies above the bottom band.
                            touchID = theTouch.fingerId;
						}
					}

					if (theTouch.phase == TouchPhase.Ended || theTouch.phase == TouchPhase.Canceled)
					{
						if (theTouch.fingerId == touchID)
						{
							OnPointerUp();
                            touchID = -1;
						}
					}

				}

			}
			else
			{
                if (Input.GetMouseButtonDown(0))
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, Playfield.GameCamera))
                    {
                        OnPointerDown(Input.mousePosition);
                    }
                }

                // On desktop, any left-button release counts, wherever the cursor is.
                if (Input.GetMouseButtonUp(0))
                {
                        OnPointerUp();
                }
			}
		}
		else
		{
            // Handling with Touch up event
			if (GMath.IsTouchPlatform())
			{
				for (int i = 0; i < Input.touchCount; ++i)
				{
					Touch theTouch = Input.GetTouch(i);
				

					if (theTouch.phase == TouchPhase.Ended || theTouch.phase == TouchPhase.Canceled)
					{
						if (theTouch.fingerId == touchID)
						{
							OnPointerUp();
                            touchID = -1;
						}
					}

				}

			}
            // Handling with Mouse up event
			else
			{
				if (Input.GetMouseButtonUp(0))
				{
					OnPointerUp();
				}
			}
		}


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
