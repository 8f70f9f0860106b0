/*
 * Handles a single-tap tile: the first tap or left click inside it plays its score once, dims the
 * tile, trims its height and awards one small score. Update polls input only while IsActived is
 * false, and Active switches interaction off.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PianoSoundTileShort : PianoSoundTile
{

    public Sprite EnabledSprite;
    void Start()
    {
    }

    void OnDestroy()
    {
    }

    void Update()
    {
        if(!IsActived)
        {
            if (GMath.IsTouchPlatform())
            {
                // Several touches that begin in one frame can each call OnPointerDown. The guards
                // there and in Active keep this to one activation.
                for (int i = 0; i < Input.touchCount; ++i)
                {
                    Touch theTouch = Input.GetTouch(i);
                    // Handling with tapTap event
                    if (theTouch.phase == TouchPhase.Began)
                    {
                        if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), theTouch.position, Playfield.GameCamera))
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
                    if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, Playfield.GameCamera))
                    {
                        OnPointerDown();
                    }
                }
            }
        }
    }

    public void SetupWithScore(GSongScore score,float baseBeat, float beatBaseTime, float periodLength)
    {
        this.SongScore = score;

        BaseBeat = baseBeat;
        BeatBaseTime = beatBaseTime;
        PeriodLength = periodLength;

        // The height is the score length in beats, scaled by periodLength per baseBeat. Length 3,
        // baseBeat 2 and periodLength 100 give 150.
        SetLength(score.MainScore.Length / baseBeat * periodLength);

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

            // Turning interaction off makes later OnPointerDown and OnPointerUp calls return at
            // once.
            SetUserInteractive(false);
            PlayTheScore(this.SongScore);

            SetStateDisable();
            // SetLength added PERIOD_LENGTH_EXTRAS to the root, and this call resets the root to
            // the core image height.
            base.SetLength(TileLength);

            // The second argument passes LastTile, unlike the long tile's start point, which
            // passes false.
            Playfield.Instance.UserGetSmallScore(1, this.LastTile);
        }
    }

    void SetStateEnable()
    {
        transform.FindChild("CoreImg").GetComponent<Image>().sprite = EnabledSprite;
    }

    public void SetStateDisable()
    {
        // Clears the sprite, shows translucent black and fades its alpha from 0.3 to 0.1 over 0.2
        // s.
        transform.FindChild("CoreImg").GetComponent<Image>().sprite = null;
        transform.FindChild("CoreImg").GetComponent<Image>().color = new Color(0, 0, 0, 0.3f);
        transform.FindChild("CoreImg").GetComponent<Image>().DOFade(0.1f, 0.2f);
    }

    public override float TileLength
    {
        get
        {
            // Height of the CoreImg child, which leaves out the extras SetLength adds to the root.
            return transform.FindChild("CoreImg").GetComponent<RectTransform>().rect.height;
        }
    }

    public override void SetLength(float length)
    {
        base.SetLength(length + Constant.PERIOD_LENGTH_EXTRAS);
        transform.FindChild("CoreImg").GetComponent<RectTransform>().sizeDelta = new Vector2(transform.FindChild("CoreImg").GetComponent<RectTransform>().sizeDelta.x, length);
    }
}
