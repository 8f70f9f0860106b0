// Start-up, first-run demo, song preview, song test scene, effects, and the sound switch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game's scenes frame by frame through Play.Run scripts and checks what they show and
/// which clips they log. Each test starts from a fresh user on the home tab of GameUIScene with
/// sound unmuted, and Dispose kills the song tweens and clears the playlist flag after it. Notes
/// turns log lines into timed note names, and OnBeats compares the opening of song 227's main line
/// with its beats at 112 bpm. The tests cover the splash and first-run demo, the song preview
/// panel, the song test scene, effects, the sound switch, test mode and a preview with no song.
/// </summary>
public class StartAndSongTests : IDisposable
{
    /// <summary>
    /// 60 / 112 ≈ 0.536 s; the timing checks multiply beat counts by it.
    /// </summary>
    static readonly float Beat = 60f / 112;   // song 227's beat

    public StartAndSongTests()
    {
        Harness.FreshUser();
        GameUI.LastSessionIndex = 0;   // the menu opens on the home tab
        Play.Run("load GameUIScene");
        // Unmutes only when the sound manager reports muted, since the note checks need clips to
        // be logged at their volumes.
        if (Singleton<SoundManager>.Instance.SoundMuted) Singleton<SoundManager>.Instance.Unmute();
    }

    public void Dispose()   // a song's tweens outlive its scene; the playlist flag reroutes game over
    {
        DOTween.Kill(Constant.ACTION_TAG_PLAYING_SONG);
        TPlaylistMenu.SHOWED = false;
    }

    // The "audio Audio/Music/x v" lines: time and note, at that volume (null: any).
    static List<(float t, string note)> Notes(List<string> lines, string volume = "1") => lines
        .Where(l => l.Contains("] audio Audio/Music/") && (volume == null || l.EndsWith(" " + volume)))
        .Select(l => (float.Parse(l.Substring(1, l.IndexOf(']') - 1), CultureInfo.InvariantCulture),
                      l.Substring(l.IndexOf("Music/") + 6, l.LastIndexOf(' ') - l.IndexOf("Music/") - 6))).ToList();

    // The first notes are those of song 227's main line, on these beats from the first.
    static void OnBeats(List<(float t, string note)> notes, string names, params float[] beats)
    {
        // The first beats.Length logged note names must equal names in order, such as c1 #d1 e1 g1
        // for four beats.
        Assert.Equal(names.Split(' '), notes.Take(beats.Length).Select(n => n.note));
        // Times are offsets from the first note, beat × 0.536 s within 0.03 s; beat 4.5 must sound
        // about 2.41 s after the first.
        for (int i = 0; i < beats.Length; i++)
            Assert.True(Math.Abs(notes[i].t - notes[0].t - beats[i] * Beat) < 0.03f, names + ": " + string.Join(", ", notes));
    }

    [Fact]
    public void StartUpFadesThroughTheIntroToTheDemoOnceThenToTheMenu()
    {
        // 0 marks a first run, so the splash leads on to the intro and then the first-song demo
        // instead of the menu.
        PlayerPrefs.SetInt("FIRST_TIME_PLAY", 0);
        // At 2.2 s the fader is still up with no EventSystem; 1.3 s later the intro shows, the
        // fader is gone and input is back.
        Play.Run("load Splash", "wait 2.2");
        Assert.NotNull(GameObject.Find("NFader"));
        Assert.Null(GameObject.Find("EventSystem"));    // no input while fading
        Play.Run("wait 1.3");
        Assert.NotNull(Play.Find<GameUIIntro>());
        Assert.Null(GameObject.Find("NFader"));
        Assert.NotNull(GameObject.Find("EventSystem"));
        var lines = Play.Run("wait 4");
        Assert.Contains(lines, l => l.EndsWith("audio Audio/Music/c1 0"));   // the clips preloaded silently
        Assert.NotNull(Play.Find<GameUIFirstSong>());
        // The flag is 1 once the demo opens, so the second splash run below, 7.5 s long, ends on
        // the menu with no demo.
        Assert.Equal(1, PlayerPrefs.GetInt("FIRST_TIME_PLAY"));

        Play.Run("load Splash", "wait 7.5");
        Assert.NotNull(Play.Find<GameUI>());
        Assert.Null(Play.Find<GameUIFirstSong>());
    }

    [Fact]
    public void FirstRunDemoPlaysSong227AndPlayStartsIt()
    {
        float start = Time.time;
        // Notes keeps volume-1 clips only, which leaves out the clips played at volume 0 while
        // preloading.
        var notes = Notes(Play.Run("load GameUIFirstSong", "wait 4"));
        OnBeats(notes, "c1 #d1 e1 g1 a1 g1 e1 g1", 0, 1, 2, 3, 4, 4.5f, 5, 6);
        // The first note sounds 0.45 to 0.6 s after the scene loads.
        Assert.InRange(notes[0].t - start, 0.45f, 0.6f);
        Play.Run("click GameUIFirstSong.OnPlayClick");
        Assert.Empty(Notes(Play.Run("wait 1.5"), null));   // the demo song stops
        Assert.NotNull(Play.Find<Playfield_PlayMode>());
        Assert.Equal(Constant.DEFAULT_SONG_ID, Playfield.SONGID);
        Assert.Equal(GameMode.PlayMode, Playfield.GAMEMODE);

        Play.Run("load GameUIFirstSong", "wait 0.2", "click GameUIFirstSong.OnPlayClick");   // before the song starts
        Assert.Empty(Notes(Play.Run("wait 1.5"), null));
        Assert.NotNull(Play.Find<Playfield_PlayMode>());
    }

    [Fact]
    public void SongPreviewPlaysPausesResumesReplaysAndQuits()
    {
        // Opened 0.2 s into the menu, the preview runs 2.2 s, long enough for the first four notes
        // and short of beat 4's a1.
        var played = Notes(Play.Run("wait 0.2", "click GameUI.UserListenSong 227", "wait 2.2"));
        var panel = Play.Find<SongPlayerPanel>();
        Assert.Equal("Bluestone Alley", panel.SongNameLabel.text);
        OnBeats(played, "c1 #d1 e1 g1", 0, 1, 2, 3);
        // The core circle's fill holds the progress at the pause, above zero and no more than
        // half.
        float fill = panel.CoreCircle.fillAmount, pausedAt = Time.time;
        Assert.InRange(fill, 0.01f, 0.5f);

        // During a paused second no clip plays at any volume and the fill stays where it was.
        Assert.Empty(Notes(Play.Run("click SongPlayerPanel.OnPauseClick", "wait 1"), null));
        Assert.Equal(fill, panel.CoreCircle.fillAmount);
        Assert.True(panel.PlayButton.gameObject.activeSelf && !panel.PauseButton.gameObject.activeSelf);
        float resumedAt = Time.time;
        var resumed = Notes(Play.Run("click SongPlayerPanel.OnResumeClick", "wait 0.5"));
        Assert.Equal("a1", resumed[0].note);   // the pause kept the song's place
        // Resuming keeps the time left to beat 4: a1 was due at played[0].t + 4 × Beat, so it must
        // sound that minus pausedAt after resumedAt, within 0.04 s.
        Assert.True(Math.Abs(resumed[0].t - resumedAt - (played[0].t + 4 * Beat - pausedAt)) < 0.04f, string.Join(", ", resumed));
        Assert.True(panel.PauseButton.gameObject.activeSelf && panel.CoreCircle.fillAmount > fill);

        float replayAt = Time.time;
        var replayed = Notes(Play.Run("click SongPlayerPanel.OnReplayClick", "wait 1.2"));
        Assert.Equal("c1", replayed[0].note);
        // Replay restarts from c1, whose clip sounds 0.98 to 1.05 s after the click.
        Assert.InRange(replayed[0].t - replayAt, 0.98f, 1.05f);

        // Quit silences the preview and removes the panel within a second.
        Assert.Empty(Notes(Play.Run("click SongPlayerPanel.OnQuitClick", "wait 1"), null));
        Assert.Null(Play.Find<SongPlayerPanel>());
    }

    [Fact]
    public void SongTestSceneListsSongsShowsTheTestViewPlaysAndListens()
    {
        Play.Run("load TPlaylistScene", "wait 0.2");
        // Sorting by descending y lists the items top to bottom, which must follow SongTable's row
        // order for as many items as are shown.
        var items = UnityEngine.Object.FindObjectsOfType<TPlaylistItem>().OrderByDescending(i => i.transform.position.y).ToList();
        var rows = Singleton<LCDataManager>.Instance.SongTable.RowList;
        Assert.NotEmpty(items);
        Assert.Equal(rows.Take(items.Count).Select(r => r.SongName), items.Select(i => i.SongName.text));

        var menu = Play.Find<TPlaylistMenu>();
        float testAt = Time.time;
        Play.Run("click TPlaylistItem.OnTestClick", "wait 0.1");
        var panel = Play.Find<TPlayPanel>();
        Assert.NotNull(panel);
        var finish = panel.FinishCallback;
        int finished = 0;
        // The panel's own callback is wrapped to count calls while still calling it, so the menu
        // panel still comes back.
        panel.FinishCallback = () => { finished++; finish(); };
        Assert.False(menu.MenuPanel.gameObject.activeSelf);
        // The view is left 28 s, long enough for the song to end and the view to close, as checked
        // below.
        var played = Notes(Play.Run("wait 28"));
        // blocks fall 112 units a second and sound at the bottom, 640 below where the first starts
        Assert.InRange(played[0].t - testAt, 640 * Beat / 60 - 0.05f, 640 * Beat / 60 + 0.05f);
        OnBeats(played, "c1 #d1 e1 g1 a1 g1", 0, 1, 2, 3, 4, 4.5f);
        Assert.Null(Play.Find<TPlayPanel>());    // the song's end closes the view
        Assert.Equal(1, finished);               // once, though two end-of-song breakers pass
        Assert.True(menu.MenuPanel.gameObject.activeSelf);

        Play.Run("click TPlaylistItem#2.OnListenClick", "wait 0.1");     // the second song
        Assert.NotNull(Play.Find<SongPlayerPanel>());
        Play.Run("click TPlaylistItem#2.OnPlayClick", "wait 1.5");
        Assert.NotNull(Play.Find<Playfield_PlayMode>());
        // items[1] is the second item from the top, the one whose buttons were just clicked.
        Assert.Equal(items[1].SongID, Playfield.SONGID);
    }

    [Fact]
    public void EffectsShowWhereAndWhenTheyShould()
    {
        // Seed 3 fixes the scene's random choices, and the tap at screen point (100, 300) comes
        // 0.2 s after the play scene loads.
        Play.Run("seed 3", "load PlayScene_PlayMode", "wait 0.2", "tap 100 300");
        var camera = GameObject.Find("Game Camera").transform;
        Assert.Equal(1, camera.childCount);      // the touch effect, under the finger
        // The world position is the screen point minus (360, 640) at z 5, so (100, 300) becomes
        // (-260, -340, 5).
        Assert.Equal(new Vector3(100 - 360, 300 - 640, 5), camera.GetChild(0).position);
        Play.Run("wait 1.5");
        Assert.Equal(0, camera.childCount);      // gone once it has no particles

        var effects = SingletonMono<GameEffect>.Instance;
        // A life gift worth 2 at screen point (200, 400) and the star effect for 5 are shown
        // together.
        effects.GenerateGiftEffect(GiftType.LIFE, 2, new Vector2(200, 400));
        effects.GenerateStars(5);
        var gift = Play.Find<GiftEffect>();
        Assert.Equal("LifeSprite", gift.GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal(new Vector2(200 - 360, 400 - 640), (Vector2)gift.transform.position);
        Assert.Equal("2", effects.TheGiftEffectValue.Value.text);
        var stars = UnityEngine.Object.FindObjectsOfType<LevelStarEffect>();
        // Five gives two crown stars, placed at x = -35 and 35.
        Assert.Equal(new[] { "CrownSprite -35", "CrownSprite 35" },
            stars.Select(s => s.GetComponent<UnityEngine.UI.Image>().sprite.name + " " + s.GetComponent<RectTransform>().anchoredPosition.x));
        Play.Run("wait 0.3");
        Assert.True(gift.transform.position.y > 400 - 640 + 50);   // the gift rises
        Play.Run("wait 1.4");
        // 1.7 s after they appeared both the gift and the stars are gone.
        Assert.Null(Play.Find<GiftEffect>());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<LevelStarEffect>());
        Play.Run("wait 0.6");                    // the value is fading out when the next gift comes
        effects.GenerateGiftEffect(GiftType.DIAMOND, 3, new Vector2(200, 400));
        Play.Run("wait 0.3");
        // A new gift brings the value's icon and text back to full alpha though they were fading.
        Assert.Equal((1f, 1f), (effects.TheGiftEffectValue.Icon.color.a, effects.TheGiftEffectValue.Value.color.a));

        var switcher = Play.Find<Playfield_PlayMode>().BGSwitcher;
        var shown = switcher.GetComponent<SpriteRenderer>().sprite;
        // The switcher gets a new sprite, and the old one moves to a child that is removed within
        // 0.9 s.
        switcher.SwitchRandomBackground(true);
        Assert.NotEqual(shown, switcher.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(shown, switcher.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite);   // the old one fades out on top
        Play.Run("wait 0.9");
        Assert.Equal(0, switcher.transform.childCount);
    }

    [Fact]
    public void SoundKeyMuteSilencesNotesAndPianoButtonsAndTheCdTurns()
    {
        var cd = Play.Find<GameUIRotatingObj>().transform;
        Play.Run("wait 1");
        // localRotation.z is the quaternion's z, sin(θ / 2); a clockwise quarter turn after 1 s
        // gives sin(-45°) ≈ -0.71.
        Assert.True(cd.localRotation.z < -0.3f);   // turning clockwise
        // Three more seconds make 4 in all, and the tab click then moves to tab 1, whose
        // Buttons[1] is clicked next.
        Play.Run("wait 3", "click GameUI.OnTabClick 1");
        Assert.True(Math.Abs(cd.localRotation.z) < 0.05f, "z " + cd.localRotation.z);   // one full turn in 360 / Speed = 4 s
        Assert.Single(Notes(Play.Run("click Buttons[1]"), "0.5"));   // a piano-sound button plays a note

        // SwitchState flips the sound and stores the state under SOUND_KEY, 1 while muted and 0
        // once sound is back.
        Singleton<SoundManager>.Instance.SwitchState();
        Assert.Equal(1, PlayerPrefs.GetInt("SOUND_KEY"));
        // While muted neither the button nor the started preview logs a clip at any volume.
        Assert.Empty(Notes(Play.Run("click Buttons[1]", "click GameUI.UserListenSong 227", "wait 1.5"), null));
        Singleton<SoundManager>.Instance.SwitchState();
        Assert.Equal(0, PlayerPrefs.GetInt("SOUND_KEY"));
        Assert.NotEmpty(Notes(Play.Run("wait 1")));   // the preview went on unheard
    }

    [Fact]
    public void TestModeSplashWaitsForItsButtons()
    {
        // TEST_MODE is static, so the finally sets it back even when an assertion fails, keeping
        // it out of the other tests.
        Constant.TEST_MODE = true;
        try
        {
            // In test mode the splash stops after 3 s with both its buttons showing, and a click
            // on the test button opens the playlist menu.
            Play.Run("load Splash", "wait 3");
            var splash = Play.Find<Splash>();
            Assert.True(splash.TestSceneButton.gameObject.activeSelf && splash.PlaySceneButton.gameObject.activeSelf);
            Play.Run("click Splash.OnTestClick", "wait 1.2");
            Assert.NotNull(Play.Find<TPlaylistMenu>());
        }
        finally { Constant.TEST_MODE = false; }
    }

    [Fact]
    public void PreviewWithoutASongOnlySaysSoAndCloses()
    {
        // A null song with the name none opens the preview panel with nothing to play.
        Play.Find<GameUI>().ShowPlayPanel(null, "none");
        var lines = Play.Run("wait 0.5", "click SongPlayerPanel.OnPauseClick", "click SongPlayerPanel.OnResumeClick",
            "click SongPlayerPanel.OnReplayClick", "wait 1.2");
        Assert.Equal(4, lines.Count(l => l.EndsWith("Target song is null")));   // the opening Play, then each button
        Play.Run("click SongPlayerPanel.OnQuitClick", "wait 1");
        Assert.Null(Play.Find<SongPlayerPanel>());
    }
}
