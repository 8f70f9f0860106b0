/*
 * Runs the first-song intro screen. Awake initializes the shared managers. Start schedules the
 * default song to play after half a second and builds a slide-in animation for two groups of UI
 * items. OnPlayClick stops that song and switches to the play scene in play mode. CurrentSong is
 * shared between the delayed coroutine and the click handler, and it stays null until the wait
 * ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using DG.Tweening;

public class GameUIFirstSong : MonoBehaviour
{
    public RectTransform[] Items_01;
    public RectTransform[] Items_02;

    private Song CurrentSong;

    /// <summary>
    /// Durations in seconds: each slide takes BASE_ANIM_TIME, and each pause in the sequence takes
    /// BASE_WAIT_TIME.
    /// </summary>
    private static float BASE_ANIM_TIME = 0.8f;
    private static float BASE_WAIT_TIME = 0.4f;

    void Awake()
    {
        Input.multiTouchEnabled = false;
        Singleton<IAPManager>.Instance.Init();
        InhouseSDK.Instance.Init();
        Singleton<MusicRSManager>.Instance.Init();
        Singleton<LCDataManager>.Instance.Init();
        Singleton<UserDataManager>.Instance.Init();
        Singleton<SoundManager>.Instance.Init();
        Singleton<OLUserManager>.Instance.Init();
        Singleton<NLANG>.Instance.Init();
        
        Application.targetFrameRate = Constant.APPLICATION_FRAME_RATE;
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(WaitAndPlay());
        DoAnim();
    }

    IEnumerator WaitAndPlay()
    {
        yield return new WaitForSeconds(0.5f);

        CurrentSong = Singleton<MusicRSManager>.Instance.ParsedSongByFileName(Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == Constant.DEFAULT_SONG_ID).SongName);
        CurrentSong.Play(1f);        
    }

    void DoAnim()
    {
        // dir flips after every item and carries over from Items_01 into Items_02, so items start
        // alternately 800 units left and right of their place. With three Items_01 entries the
        // offsets are left, right, left, and Items_02 then begins with right.
        int dir = +1;
        foreach(RectTransform item in Items_01)
        {
            item.anchoredPosition += Vector2.left * 800f * dir;
            dir *= -1;
        }

        foreach(RectTransform item in Items_02)
        {
            item.anchoredPosition += Vector2.left * 800f * dir;
            dir *= -1;
        }

        Sequence seq = DOTween.Sequence();

        foreach(RectTransform item in Items_01)
        {
            // Each item slides back to x = 0 at its own y, one after another, with a pause after
            // each. For two items the last pause ends at 2.4 s.
            seq.Append(item.DOAnchorPos(new Vector2(0, item.anchoredPosition.y), BASE_ANIM_TIME, false).SetEase(Ease.OutCubic));
            seq.AppendInterval(BASE_WAIT_TIME);
        }

        // Three more pauses hold the finished layout for 1.2 s, so with two items the fade-out
        // starts at 3.6 s.
        seq.AppendInterval(BASE_WAIT_TIME);
        seq.AppendInterval(BASE_WAIT_TIME);
        seq.AppendInterval(BASE_WAIT_TIME);
        // These fades are separate tweens, not steps of seq, so they run during the following 0.4
        // s interval, and Items_02 start sliding as the fade finishes.
        seq.AppendCallback(delegate() {
            foreach(RectTransform item in Items_01)
            {
                if(item.GetComponent<Image>() != null)
                {
                    item.GetComponent<Image>().DOFade(0.0f, BASE_WAIT_TIME);    
                }

                if(item.GetComponent<Text>() != null)
                {
                    item.GetComponent<Text>().DOFade(0.0f, BASE_WAIT_TIME);   
                }
            }
        });
        seq.AppendInterval(BASE_WAIT_TIME);
        seq.AppendCallback(delegate() {
            foreach(RectTransform item in Items_02)
            {
                // Items_02 all slide in together at half the normal duration, because each slide
                // is started in the same callback.
                item.DOAnchorPos(new Vector2(0, item.anchoredPosition.y), BASE_ANIM_TIME / 2.0f, false).SetEase(Ease.OutCubic);
            }
        });
    }

    /// <summary>
    /// A click before the 0.5 s wait is over cancels the demo song, which has not started yet.
    /// </summary>
    public void OnPlayClick()
    {
        // Play Mode.
        StopAllCoroutines();
        if (CurrentSong != null)
            CurrentSong.Stop();
        Playfield.SONGID = Constant.DEFAULT_SONG_ID;
        Playfield.GAMEMODE = GameMode.PlayMode;
        NFader.DoFade_PlayScene_PlayMode();
    }
}
