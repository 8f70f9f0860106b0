// Rounds: play mode, challenge mode and battle, played through the Player's scenes and commands with a
// player that taps the lowest tile left; then the rules: lanes, pairs, miss and wrong-tap lines, speed, gifts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests : IDisposable
{
    public RoundTests()
    {
        Harness.Init();
        TPlaylistMenu.SHOWED = false;
        if (Singleton<SoundManager>.Instance.SoundMuted) Singleton<SoundManager>.Instance.Unmute();
        if (Singleton<NLANG>.Instance.CurrentLanguage != NLanguage.EN) Singleton<NLANG>.Instance.SwitchLanguageTo(NLanguage.EN);
    }

    /// <summary>Leaves no round running (an empty scene) and the statics a round sets as at start-up.</summary>
    public void Dispose()
    {
        GameUI.LastSessionIndex = 0;
        (Playfield.SONGID, Playfield.GAMEMODE, Playfield_BattleMode.OLUsers) = (string.Empty, GameMode.None, null);
        Host.RegisterScene("Empty", () => { });
        Host.LoadScene("Empty");
    }

    static Vector2 At(Transform t) => (Vector2)t.position + new Vector2(360, 640);   // screen point
    static Transform Core(PianoTile t) => t is PianoStartTile ? t.transform : t.transform.FindChild("CoreImg");
    static float Bottom(PianoTile t) => At(Core(t)).y - t.TileLength / 2;

    /// <summary>The tiles still to play (gift tiles too, if asked), lowest first.</summary>
    static List<PianoTile> ToPlay(bool gifts) => UnityEngine.Object.FindObjectsOfType<PianoTile>()
        .Where(t => t is PianoSoundTile s ? !s.IsActived && !s.IsEmptyNode() : gifts && t is PianoGiftTile)
        .OrderBy(Bottom).ToList();

    /// <summary>Plays as a player for up to the seconds given or until done(): the lowest tile left (and up to
    /// `gifts` gift tiles) is tapped at its centre once low on the screen, a long one held till done.</summary>
    static List<string> PlayFor(float seconds, Func<bool> done, int gifts = 0)
    {
        var lines = new List<string>();
        for (float end = Time.time + seconds; Time.time < end && !done();)
        {
            var next = ToPlay(gifts > 0).FirstOrDefault();
            if (next == null || Bottom(next) > 300)
            {
                lines.AddRange(Play.Run("wait 0.05"));
                continue;
            }
            var p = At(Core(next));
            if (next is PianoGiftTile) gifts--;
            if (next is PianoSoundTileLong l)
            {
                lines.AddRange(Play.Run($"press {p.x} {p.y}"));
                for (int i = 0; l.IsPressing && i < 600; i++) lines.AddRange(Play.Run("wait 0.0167"));
                lines.AddRange(Play.Run("release"));
            }
            else lines.AddRange(Play.Run($"tap {p.x} {p.y}"));
        }
        return lines;
    }

    static List<string> Start() { var p = At(Play.Find<PianoStartTile>().transform); return Play.Run($"tap {p.x} {p.y}"); }

    /// <summary>Runs frames until an object of that type is in the scene; the lines printed meanwhile are added.</summary>
    static T Wait<T>(float seconds = 5, List<string> lines = null) where T : UnityEngine.Object
    {
        for (float end = Time.time + seconds; Time.time < end && Play.Find<T>() == null;) (lines ?? new List<string>()).AddRange(Play.Run("wait 0.05"));
        return Play.Find<T>();
    }

    static GameEffect Fx => Play.Find<GameEffect>();
    static int Count(List<string> lines, string end) => lines.Count(l => l.EndsWith(end));
    static float Num(string text) => float.Parse(text.Substring(text.IndexOf(' ') + 1), System.Globalization.CultureInfo.InvariantCulture);
    static string Text(string dump, string name) => dump.Split('\n').First(l => l.TrimStart().StartsWith(name + " [")).Split("text=\"")[1].TrimEnd('\r', '"');

    // ---- Play mode ----

    [Fact]
    public void PlayModeRound()
    {
        var user = Harness.FreshUser();
        user.Exp = 127;   // one short of level 2
        user.SongRecords.Add(new User.SongRecord { SongID = "228", BestScore = 5 });
        Playfield.SONGID = "228";   // Ode to Joy: short, double and long tiles, two paragraphs of 16 beats
        Play.Run("seed 3", "load PlayScene_PlayMode", "wait 0.5");
        var space = Play.Dump("StartSpace");
        Assert.Equal(("Music: Ode to Joy", "Best score: 5"), (Text(space, "Music"), Text(space, "BestScore")));
        Assert.Equal("228", user.LastSongID);

        var lines = Start();
        Assert.Equal("Scale: 0.90", Fx.SpeedScaleLabel.text);
        lines.AddRange(PlayFor(30, () => Fx.TopLabel.text == "Bonus Time"));
        Assert.StartsWith("Scale: 1.0", Fx.SpeedScaleLabel.text);   // heading for the second paragraph's 1.1
        Assert.Equal(1, Count(lines, "Audio/Sounds/Pass1 0.5"));
        Assert.EndsWith("Audio/Music/e1 1", lines.First(l => l.Contains("Audio/Music/")));   // the first note, by the first tap

        // Bonus time: twenty rows of one-music gifts; five are taken, the rest let by.
        var gifts = UnityEngine.Object.FindObjectsOfType<PianoGiftTile>();
        Assert.Equal(20, gifts.Select(g => At(g.transform).y).Distinct().Count());
        Assert.All(gifts, g => Assert.Equal("MusicSmallBg", g.transform.FindChild("CoreImg").GetComponent<Image>().sprite.name));
        Assert.Equal("Speed: 480.00", Fx.ScrollDownLabel.text);
        PlayFor(30, () => Fx.TopLabel.text == "Endless Tiles", 5);
        Assert.Equal(5, user.Music);
        Assert.Equal("1", Fx.TheGiftEffectValue.Value.text);

        // The song again, faster (third paragraph: 1.3); the first tile is missed.
        float exp = Num(Fx.ExpLabel.text);
        lines = new List<string>();
        Wait<OverPanel>(8, lines);
        Assert.True(Num(Fx.SpeedScaleLabel.text) > 1.15f, Fx.SpeedScaleLabel.text);
        Assert.Equal(1, Count(lines, "Audio/Music/#A-3 0.5"));
        lines = Play.Run("wait 2");
        var shown = Play.Dump("GameOverPanel(Clone)");   // 26 short tiles, 2 double pairs, 2 long ones (1 + 2)
        Assert.Equal(("36", "Best score: 36"), (Text(shown, "Score"), Text(shown, "BestScore")));
        Assert.Equal(2, user.SongRecords[0].PlayedLevel);
        Assert.Equal(2, Count(lines, "Audio/Sounds/PassPageOne 0.5"));   // two stars: two paragraphs done
        Assert.Equal(new[] { 1f, 1f, 0f }, Play.Find<OverPanel>().Stars.Select(s => s.transform.FindChild("Core").localScale.x));
        Assert.Equal((2, 127 + (int)exp - 128), (user.Level, user.Exp));
        Assert.Equal("2", Play.Find<GameUILevelUp>().UserLevel.text);

        // Replay costs a life and starts a new round; its over panel leads home.
        Play.Run("click OverPanel.OnReplayClick", "wait 1");
        Assert.Equal(7, user.Life);
        Assert.Null(Play.Find<OverPanel>());
        Assert.NotNull(Play.Find<PianoStartTile>());
        Start();
        Wait<OverPanel>();
        Play.Run("wait 1", "click OverPanel.OnHomeClick", "wait 1");
        Assert.NotNull(Play.Find<GameUI>());
    }

    // ---- Challenge mode ----

    [Fact]
    public void ChallengeRoundFromTheHall()
    {
        var user = Harness.FreshUser();
        user.Level = 6;
        user.Life = 10;
        var lines = Play.Run("load GameUIScene", "wait 1", "click GameUI.OnTabClick 2", "click GameUIHall.OnBeginnerClick", "wait 1");
        Assert.Equal(8, user.Life);
        Assert.Equal(1, Count(lines, "Audio/Sounds/Life 0.5"));
        var field = Play.Find<Playfield_ChallengeMode>();
        var space = Play.Dump("StartSpace");
        Assert.Equal(("Music: Beginner Challenge", "World's best: 9.125", "Your best: 0.000"), (Text(space, "Music"), Text(space, "WorldBest"), Text(space, "YourBest")));

        Start();
        Assert.Equal(0.9f, field.SpeedScale, 3);
        PlayFor(8, () => false);
        Assert.Equal(0.98f, field.SpeedScale, 2);   // up 0.01 a second
        Assert.Equal(400 * field.SpeedScale / 240, float.Parse(Fx.TopLabel.text), 2);   // rows a second: 100 bpm, a beat a row
        Wait<ChallengeOverPanel>(8);
        float tps = 400 * field.SpeedScale / 240;
        var shown = Play.Dump("ChallengeGameOverPanel(Clone)");
        Assert.Equal(("Beginner Challenge", tps.ToString("0.000"), "New best!"), (Text(shown, "GameModeValue"), Text(shown, "TPSValue"), Text(shown, "NewBest")));
        Assert.Equal(tps, user.BestBeginnerChallenge, 4);

        // A replay (two lives) ended sooner is no new best.
        Play.Run("wait 1", "click ChallengeOverPanel.OnReplayClick", "wait 1");
        Assert.Equal(6, user.Life);
        Start();
        Wait<ChallengeOverPanel>(8);
        Assert.Equal("Your best: " + tps.ToString("0.000"), Text(Play.Dump("ChallengeGameOverPanel(Clone)"), "NewBest"));
        Assert.Equal(tps, user.BestBeginnerChallenge, 4);
        Play.Run("click ChallengeOverPanel.OnHomeClick", "wait 1");
        Assert.NotNull(Play.Find<GameUI>());
    }

    // ---- Battle ----

    [Fact]
    public void BattleFromTheRoom()
    {
        var user = Harness.FreshUser();
        user.Level = 2;
        user.Diamond = 5;
        Play.Run("load GameUIScene", "wait 1", "click GameUI.OnTabClick 2", "click GameUIHall.OnOLBattleClick", "wait 0.1");
        var room = Play.Find<GameUIOLRoom>();
        Assert.True(room.CircleLoading.gameObject.activeSelf && room.CancelButton.gameObject.activeSelf);
        Assert.All(room.Slots, s => Assert.False(s.gameObject.activeSelf));
        Assert.Equal(5, user.Diamond);

        // Seated after 1.5-2 s: the bet is taken and the countdown runs.
        Play.Run("wait 2");
        var names = room.Slots.Select(s => s.Name.text).OrderBy(n => n).ToList();
        Assert.Equal(4, names.Distinct().Count());
        Assert.Contains("You", names);
        Assert.Equal(3, user.Diamond);
        Assert.False(room.CancelButton.gameObject.activeSelf);
        var waiting = room.WaitingText.GetComponent<Text>();
        Assert.Equal("Finding players... 5", waiting.text);
        Play.Run("wait 1");
        Assert.Equal("Finding players... 4", waiting.text);

        var lines = new List<string>();
        var field = Wait<Playfield_BattleMode>(6, lines);
        lines.AddRange(Play.Run("wait 0.1"));
        var bars = Play.Find<OLBar>().Bars;
        Assert.Equal(names, bars.Select(b => b.TargetUser.OLName).OrderBy(n => n));
        Assert.True(bars[0].TargetUser.IsMe);
        var space = Play.Dump("StartSpace");
        var song = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(r => r.SongID == Playfield.SONGID).SongName;
        Assert.Equal(("Bet: 2", "Award: 8", "Music: " + song), (Text(space, "Bet"), Text(space, "Award"), Text(space, "Music")));
        Assert.Equal("Tap to start! 5", field.GoText.GetComponent<Text>().text);

        lines.AddRange(Play.Run("wait 2"));
        Start();
        Assert.False(field.GoText.gameObject.activeSelf);
        lines.AddRange(PlayFor(2.5f, () => false));
        Assert.True(bars[0].TargetUser.Score > 0);
        Wait<BattleLoseOverPanel>(8, lines);
        Assert.Equal(3, Count(lines, " played"));   // the rivals joined within the wait
        Assert.Equal(bars[0].TargetUser.Score.ToString(), bars[0].Score.text);
        Assert.All(bars.Skip(1), b => Assert.True(int.Parse(b.Score.text) > 0));   // the rivals score on
        Assert.Contains(lines, l => l.EndsWith("Did me Lose"));
        Assert.True(bars[0].X.gameObject.activeSelf);
        Assert.Equal(3, user.Diamond);
        Play.Run("click BattleLoseOverPanel.OnQuitClick", "wait 1");
        Assert.NotNull(Play.Find<GameUI>());
    }

    // ---- Rules: Playfield ----

    static int Lane(PianoTile t) => (int)Math.Round((t.transform.position.x + 240) / 160);

    [Fact]
    public void LanesDoublePairsAndGiftRows()
    {
        Harness.FreshUser();
        Playfield.SONGID = "227";   // Bluestone Alley: short, double and long rows; seeds 2, 12, 17, 18 give a gift row
        var starts = new HashSet<int>();
        for (int seed = 1; seed <= 20; seed++)
        {
            Play.Run("seed " + seed, "load PlayScene_PlayMode", "wait 0.02");
            var rows = UnityEngine.Object.FindObjectsOfType<PianoTile>().Where(t => !(t is PianoRestTile))
                .GroupBy(t => Math.Round(Bottom(t))).OrderBy(g => g.Key).Select(g => g.ToList()).ToList();
            Assert.IsType<PianoStartTile>(Assert.Single(rows[0]));
            starts.Add(Lane(rows[0][0]));
            for (int i = 1; i < rows.Count; i++)
            {
                var lanes = rows[i].Select(Lane).OrderBy(l => l).ToList();
                Assert.Empty(lanes.Intersect(rows[i - 1].Select(Lane)));   // never a lane of the row before
                if (rows[i].Count == 1) continue;
                Assert.True(lanes.SequenceEqual(new[] { 0, 2 }) || lanes.SequenceEqual(new[] { 1, 3 }), "seed " + seed);
                Assert.True(rows[i].All(t => t is PianoSoundTileDouble) || rows[i].Count(t => t is PianoGiftTile) == 1, "seed " + seed);
            }
        }
        Assert.Equal(new[] { 1, 2 }, starts.OrderBy(l => l));
    }

    [Fact]
    public void MissLineEndsTheRound()
    {
        Harness.FreshUser();
        Playfield.SONGID = "228";
        Play.Run("seed 3", "load PlayScene_PlayMode", "wait 0.5");
        Start();
        var tile = ToPlay(false)[0];
        PlayFor(5, () => ((PianoSoundTile)tile).IsActived);   // a played tile passes the line, the next one is missed
        tile = ToPlay(false)[0];
        float before = Bottom(tile);
        var lines = new List<string>();
        while (!lines.Any(l => l.EndsWith("#A-3 0.5")))
        {
            before = Bottom(tile);
            lines = Play.Run("wait 0.0167");
        }
        // Ends once the bottom is a period (240) below the checker line, 150 below the screen.
        Assert.True(before >= -390 && Bottom(tile) < -390, before + " " + Bottom(tile));
        float at = Bottom(tile);
        Play.Run("wait 0.5");
        Assert.Equal(at + 240, Bottom(tile), 0);   // bounced back a period so the missed tile shows
        Assert.NotNull(Wait<OverPanel>(1));
        Assert.False(Play.Find<Playfield>().NodeContainer.gameObject.activeSelf);
    }

    /// <summary>A screen point in a lane where no tile is, at the height given.</summary>
    static Vector2 EmptyAt(float y)
    {
        var rects = UnityEngine.Object.FindObjectsOfType<PianoTile>().Select(t => (p: At(t.transform), s: t.GetComponent<RectTransform>().sizeDelta)).ToList();
        return Enumerable.Range(0, 4).Select(l => new Vector2(120 + 160 * l, y))
            .First(p => !rects.Any(r => Math.Abs(p.x - r.p.x) < r.s.x / 2 && Math.Abs(p.y - r.p.y) < r.s.y / 2));
    }

    [Fact]
    public void WrongTapLineEndsTheRound()
    {
        Harness.FreshUser();
        Playfield.SONGID = "228";
        Play.Run("seed 3", "load PlayScene_PlayMode", "wait 0.5");
        var field = Play.Find<Playfield>();
        var p = EmptyAt(At(Play.Find<PianoStartTile>().transform).y);
        Play.Run($"tap {p.x} {p.y}");                       // before the start: nothing
        Start();
        Play.Run($"tap {EmptyAt(100).x} 100", "wait 0.5"); // below 12.5 % of the screen: nothing
        Assert.Null(Play.Find<PianoRedTile>() ?? (UnityEngine.Object)Play.Find<OverPanel>());

        var tile = ToPlay(false)[0];
        p = EmptyAt(At(Core(tile)).y);
        var lines = Play.Run($"tap {p.x} {p.y}");
        float y = field.NodeContainer.transform.position.y;
        var red = Play.Find<PianoRedTile>();
        Assert.Equal(new Vector2(p.x, At(tile.transform).y), At(red.transform));   // its lane, the row of the tile there
        Assert.Equal(tile.TileLength, red.TileLength);
        float over = Time.time;
        Assert.NotNull(Wait<OverPanel>(2, lines));
        Assert.Equal(1.5f, Time.time - over, 1);
        Assert.Equal(y, field.NodeContainer.transform.position.y, 0);   // no more scrolling
        Assert.Equal(0, Count(lines, "#A-3 0.5"));
    }

    [Fact]
    public void SpeedFollowsParagraphs()
    {
        Harness.FreshUser();
        Playfield.SONGID = "227";   // Bluestone Alley, 112 bpm: paragraphs of 1, 1 and 0.5 base beats
        Play.Run("seed 3", "load PlayScene_PlayMode", "wait 0.5");
        Start();
        var field = Play.Find<Playfield>();
        Assert.Equal("Speed: 448.00", Fx.ScrollDownLabel.text);   // a 240 px row a beat (60/112 s)
        Assert.Equal(0.9f, field.SpeedScale, 3);
        PlayFor(30, () => Fx.ScrollDownLabel.text != "Speed: 448.00");
        Assert.Equal("Speed: 896.00", Fx.ScrollDownLabel.text);   // rows of half a beat
        float s1 = field.SpeedScale;
        Assert.Equal(1.1f, s1, 1);                                // near the second paragraph's scale
        Play.Run("wait 0.0167");
        Assert.Equal(1 - 0.4f / 60, (1.3f - field.SpeedScale) / (1.3f - s1), 4);   // easing towards the third's 1.3
    }

    [Fact]
    public void GiftTilesCreditWhatTheyShow()
    {
        Playfield.SONGID = "228";
        foreach (var (seed, kind) in new[] { (48, "LifeBg"), (35, "MusicBigBg"), (37, "RandomBg") })   // seeds with a gift in the first rows
        {
            var user = Harness.FreshUser();
            Play.Run("seed " + seed, "load PlayScene_PlayMode", "wait 0.5");
            var gift = Play.Find<PianoGiftTile>();
            Assert.Equal(kind, gift.transform.FindChild("CoreImg").GetComponent<Image>().sprite.name);
            Start();
            PlayFor(10, () => gift == null || !gift.gameObject.activeSelf, 1);
            int shown = int.Parse(Fx.TheGiftEffectValue.Value.text), life = user.Life - 8;
            if (kind == "LifeBg") Assert.Equal((1, 1, 0, 0), (shown, life, user.Music, user.Diamond));
            else if (kind == "MusicBigBg") Assert.Equal((shown, 0, 0), (user.Music, life, user.Diamond));
            else Assert.Equal((shown, 1), (life + user.Music + user.Diamond, new[] { life, user.Music, user.Diamond }.Count(v => v != 0)));   // drawn on the tap
        }
    }

    // ---- Rules: challenge ----

    [Fact]
    public void ChallengeModesRampAndKeepTheirOwnBests()
    {
        var user = Harness.FreshUser();
        var modes = new (GameMode mode, string song, float ramp)[] { (GameMode.BeginnerMode, "901", 0.01f), (GameMode.SkilledMode, "902", 0.012f), (GameMode.MasterMode, "903", 0.014f) };
        var bests = new float[3];
        for (int i = 0; i < 4; i++)   // the master round twice: the same rate again is no new best
        {
            var m = modes[Math.Min(i, 2)];
            Playfield.GAMEMODE = m.mode;
            Playfield.SONGID = m.song;
            Play.Run("load PlayScene_ChallengeMode", "wait 0.5");
            var field = Play.Find<Playfield>();
            Start();
            float s0 = field.SpeedScale;
            Play.Run("wait 0.5");
            Assert.Equal(m.ramp / 2, field.SpeedScale - s0, 4);   // the ramp a second
            Wait<ChallengeOverPanel>(8);
            var shown = Play.Dump("ChallengeGameOverPanel(Clone)");
            float tps = float.Parse(Text(shown, "TPSValue"));
            Assert.Equal(i < 3 ? "New best!" : "Your best: " + bests[2].ToString("0.000"), Text(shown, "NewBest"));
            if (i < 3) bests[i] = tps;
            Assert.Equal(bests, new[] { user.BestBeginnerChallenge, user.BestSkilledChallenge, user.BestMasterChallenge }.Select(b => (float)Math.Round(b, 3)));
        }
    }

    // ---- Rules: battle ----

    [Fact]
    public void BattleWinAndLoseBookkeeping()
    {
        var user = Harness.FreshUser();
        user.Diamond = 3;
        Playfield_BattleMode.OLUsers = null;   // no room before: the players are drawn here
        var lines = Play.Run("seed 2", "load PlayScene_BattleMode", "wait 0.5");
        Assert.Contains(lines, l => l.EndsWith("Will me win: True"));
        Start();
        lines.AddRange(PlayFor(40, () => Play.Find<BattleWinOverPanel>() != null));
        var users = Playfield_BattleMode.OLUsers;
        Assert.Equal(3, lines.Count(l => l.EndsWith(" end match")));
        Assert.Contains(lines, l => l.EndsWith("Did me Win"));
        var bars = Play.Find<OLBar>().Bars;
        Assert.Equal(new[] { true, false, false, false }, bars.Select(b => b.V.gameObject.activeSelf));
        Assert.Equal(new[] { false, true, true, true }, bars.Select(b => b.X.gameObject.activeSelf));
        var win = Play.Find<BattleWinOverPanel>();
        Assert.Equal(users.Select(u => u.OLName + " " + u.Score), win.Slots.Select(s => s.UserName.text + " " + s.UserScore.text));
        Assert.Equal("x 8", win.Slots[0].BonusDiamondValue.text);
        lines = Play.Run("click BattleWinOverPanel.OnReceiveClick", "wait 2");
        Assert.Equal(11, user.Diamond);   // the four bets
        Assert.Equal(1, Count(lines, "Audio/Sounds/Diamond 0.5"));
        Assert.NotNull(Play.Find<GameUI>());

        // Not started within the five-second countdown: lost; the start tile then starts nothing.
        Playfield_BattleMode.OLUsers = null;
        Play.Run("seed 1", "load PlayScene_BattleMode", "wait 0.5");
        var field = Play.Find<Playfield_BattleMode>();
        Play.Run("wait 4");
        Assert.Null(Play.Find<BattleLoseOverPanel>());
        lines = Play.Run("wait 0.6");
        Assert.NotNull(Play.Find<BattleLoseOverPanel>());
        Assert.Contains(lines, l => l.EndsWith("Did me Lose"));
        Assert.Equal(1, Count(lines, "#A-3 0.5"));
        Assert.False(field.GoText.gameObject.activeSelf);
        Assert.Equal(OLUserState.Lose, Playfield_BattleMode.OLUsers[0].CurrentState);
        float y = field.NodeContainer.transform.position.y;
        Start();
        Play.Run("wait 0.5");
        Assert.Equal(y, field.NodeContainer.transform.position.y);
        Assert.Equal(11, user.Diamond);
    }
}
