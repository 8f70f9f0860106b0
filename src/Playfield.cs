/*
 * Runs a falling-tile rhythm game: it turns a parsed song into a queue of scheduled score nodes,
 * spawns tile objects into a container that scrolls down every frame, and fails or removes tiles
 * once they cross a checker line below the field. Control goes from Start to WaitToStart, where
 * the state becomes Waiting, every row is scheduled and the first batch of tiles is spawned. It
 * then goes to StartGame, reached through a start-tile click, which sets velocity and speed scale,
 * and then to Update, which scrolls, fires breakers as they pass and refills tiles from the queue.
 * The shared lists CurrentPianoTiles, SchedulingNodes and SongBreakers, together with PreviousSlot
 * and CurrentSchedulingPeriod, tie spawning and frame logic together. Virtual hooks leave UI,
 * scoring, speed easing and the game-over panel to derived classes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using System;

public class Playfield : SingletonMono<Playfield>
{
    /// <summary>
    /// Static, so it survives scene loads; when empty, WaitToStart falls back to the default song
    /// and writes that song's ID back here.
    /// </summary>
    public static string SONGID = string.Empty ;
    protected static string DEFAULT_SONGNAME = "Bluestone Alley";

    /// <summary>
    /// Start only proceeds to WaitToStart when this is not the enum's default value, so it must be
    /// assigned before this scene loads.
    /// </summary>
    public static GameMode GAMEMODE;

    public static Camera GameCamera;

    /// <summary>
    /// Starts at the enum default, which WaitToStart treats as "not set up yet". It then moves to
    /// Waiting, Playing and Over; GameOver and StartGame each check the state first, so repeated
    /// calls do nothing.
    /// </summary>
    protected GameState CurrentState;

    public RectTransform NodeContainer;

    public PianoTile ShortTileModel;
    public PianoTile LongTileModel;
    public PianoTile DoubleTileModel;
    public PianoTile RedTileModel;
    public PianoTile StartTileModel;
    public PianoTile GiftTileModel;
    public PianoTile RestTileModel;
    public Break ParaBreakModel;
    public Break SongBreakModel;
    public Break BreakFunctionModel;

    protected GSong CurrentSong;

    /// <summary>
    /// FIFO queue filled by ScheduleGScoreWithSong. PushTile takes one node from the front, or two
    /// when a short node is paired into a double tile.
    /// </summary>
    protected List<SchedulingGScoreNode> SchedulingNodes = new List<SchedulingGScoreNode> ();
    protected List<PianoTile> CurrentPianoTiles = new List<PianoTile> ();
    protected List<Break> SongBreakers = new List<Break> ();

    /// <summary>
    /// Pixels per second, because Update multiplies it by Time.deltaTime. It stays zero until
    /// StartGame, and while it is zero Update neither scrolls nor checks tiles.
    /// </summary>
    protected float ScrollDownVelocity; // pixel
    protected float ScrollDownSpeedScale = 1.0f;
    /// <summary>
    /// Only written here. Nothing in this class moves ScrollDownSpeedScale toward it, so easing has
    /// to come from an UpdateSpeed override.
    /// </summary>
    protected float ScrollDownTargetSpeedScale = 1.0f;
    /// <summary>
    /// Playfield-local Y of the line that tiles and breakers are tested against; Start sets it.
    /// </summary>
    protected Vector3 NodeSoundCheckerPosition = Vector3.zero;

    /// <summary>
    /// PassedSong counts song breakers that have crossed the line, and ParagraphStt counts
    /// paragraph breakers; ParagraphStt feeds CalculateSpeedScaleDueToParagraphStt.
    /// </summary>
    protected int PassedSong;
    protected float PassedLength;
    protected int ParagraphStt;
    protected float TPS;

    protected float UserExp;
    protected int UserScore;

    /// <summary>
    /// First period after everything already laid out. Both scheduling methods refuse a start
    /// period below it, which keeps songs and gift rows from overlapping.
    /// </summary>
    protected float CurrentSchedulingPeriod = 0; // period 

    /// <summary>
    /// Lanes (0 to 3) used by the most recently generated row. The next row's lane picker excludes
    /// them, so two consecutive rows never share a lane.
    /// </summary>
    protected List<int> PreviousSlot = new List<int> ();

    /// <summary>
    /// Reused scratch lists. Items are collected here first and the real lists are changed
    /// afterwards, because removing from a list while enumerating it with foreach throws.
    /// </summary>
    protected List<object> TempRemovingTiles = new List<object> ();
    protected List<object> TempOverTiles = new List<object> ();

    /// <summary>
    /// Brings up the shared manager singletons and the frame-rate cap in Awake, so they exist
    /// before Start of this or any other component runs.
    /// </summary>
    protected virtual void Awake ()
    {
        Input.multiTouchEnabled = true;
        IAPManager.Instance.Init ();
        InhouseSDK.Instance.Init ();
        MusicRSManager.Instance.Init ();
        SoundManager.Instance.Init ();
        LCDataManager.Instance.Init ();
        UserDataManager.Instance.Init ();
        OLUserManager.Instance.Init ();
        NLANG.Instance.Init ();

        Application.targetFrameRate = Constant.APPLICATION_FRAME_RATE;
    }

    private void Start ()
    {
        // Looked up by object name; GenerateFailTileAtScreenPosition needs this camera to turn
        // screen points into container-local points.
        GameCamera = GameObject.Find ("Game Camera").GetComponent<Camera> ();

        // Half the rect height below the centre is the bottom edge when the pivot is centred. The
        // line sits NODE_SOUND_CHECKER_DELTA further down, so tiles leave the visible field before
        // being judged.
        NodeSoundCheckerPosition = new Vector2 (0f, -GetComponent<RectTransform> ().rect.size.y / 2f - Constant.NODE_SOUND_CHECKER_DELTA);
        UserScore = 0;
        UserExp = 0;

        GameEffect.Instance.SetGameMode (GAMEMODE);
        GameEffect.Instance.SetExp (UserExp);

        if (GAMEMODE != default(GameMode)) {
            WaitToStart ();
        } else {
            Debug.LogWarning ("Wrong logic, Playfield.GAMEMODE must be set up before jumping to this scene");
        }
    }

    public void WaitToStart ()
    {
        // Runs only once per scene. After the first call the state is Waiting or later, so later
        // calls fall through.
        if (CurrentState == default(GameState)) {
            CurrentState = GameState.Waiting;

            // Finds the song row by ID and parses its file. With no ID it looks the default song
            // up by name, stores its ID in SONGID, and parses by that name.
            if (SONGID.Length > 0) {
                var song = LCDataManager.Instance.SongTable.RowList.Find ((x) => x.SongID == SONGID);
                SetupWithSong (MusicRSManager.Instance.ParsedSongByFileName (song.SongFile));
            } else {
                SONGID = LCDataManager.Instance.SongTable.RowList.Find ((x) => x.SongName == DEFAULT_SONGNAME).SongID;
                SetupWithSong (MusicRSManager.Instance.ParsedSongByFileName (DEFAULT_SONGNAME));
            }
            // disable all tile push sound
            foreach (var node in CurrentPianoTiles) {
                // IsSubclassOf is false for PianoTile itself, so this switches off every instance
                // of a derived tile type. The exact PianoStartTile type is then switched back on,
                // which leaves the start tile as the only tappable one while waiting.
                if (node.GetType ().IsSubclassOf (typeof(PianoTile))) {
                    node.SetUserInteractive (false);
                }

                if (node.GetType () == typeof(PianoStartTile)) {
                    node.SetUserInteractive (true);
                }
            }

            UIWaitToStart ();
        }
    }

    /// <summary>
    /// Derived classes show the pre-game UI here; this base version only logs.
    /// </summary>
    protected virtual void UIWaitToStart ()
    {
        Debug.LogWarning ("Something wrong, please override it");
    }

    /// <summary>
    /// Called from Update when a paragraph breaker crosses the checker line. Overrides that keep
    /// the counter should call this base version.
    /// </summary>
    protected virtual void HandleParagraphBreaker (BreakPara breaker)
    {
        ParagraphStt++;
    }

    protected virtual void HandleSongBreaker (BreakSong breaker)
    {
        PassedSong++;
    }

    /// <summary>
    /// Maps the number of paragraphs passed to a speed multiplier. 0 and 1 share the first scale
    /// because ParagraphStt is 0 before the first paragraph breaker crosses and 1 just after it.
    /// From 4 up the multiplier grows linearly, so stt 5 gives the third scale plus 2 ×
    /// AFTER_PARAGRAPH_SPEED_INCREASE. Negative input yields 0.
    /// </summary>
    protected float CalculateSpeedScaleDueToParagraphStt (int stt)
    {
        if (stt == 0) {
            return Constant.FIRST_PARAGRAPH_SPEED_SCALE;
        } else if (stt == 1) {
            return Constant.FIRST_PARAGRAPH_SPEED_SCALE;
        } else if (stt == 2) {
            return Constant.SECOND_PARAGRAPH_SPEED_SCALE;
        } else if (stt == 3) {
            return Constant.THRID_PARAGRAPH_SPEED_SCALE;
        } else if (stt >= 4) {
            return Constant.THRID_PARAGRAPH_SPEED_SCALE + (stt - 3) * Constant.AFTER_PARAGRAPH_SPEED_INCREASE;
        }

        return 0;
    }

    /// <summary>
    /// Called every scrolling frame before the move; empty here, so the speed scale only changes
    /// through explicit SetupSpeedScale calls.
    /// </summary>
    protected virtual void UpdateSpeed ()
    {
    }

    protected virtual void UpdateUI ()
    {
    }

    /// <summary>
    /// The per-frame order matters. First the container scrolls, then breakers that crossed the
    /// line fire, then sound tiles too far past the line end the game, and only then are passed
    /// tiles removed and replaced.
    /// </summary>
    private void Update ()
    {
        TPS = CalculateTPS ();
        // Test big fps callback
        GameEffect.Instance.SetTestFPS (TPS);

        // Scrolling needs a song, a velocity above zero (set only by StartGame) and a state other
        // than Over; otherwise only UpdateUI runs.
        if (CurrentSong != null && ScrollDownVelocity > 0 && CurrentState != GameState.Over) {
            UpdateSpeed ();

            // move all nodes
            NodeContainer.transform.localPosition += Vector3.down * ScrollDownVelocity * ScrollDownSpeedScale * Time.deltaTime;

            TempRemovingTiles.Clear ();
            TempOverTiles.Clear ();

            // check if outside playfield for song breakers
            foreach (var breaker in SongBreakers) {
                // Activated breakers are skipped, so each breaker's handler runs only once even if
                // it is still in the list.
                if (breaker == null || breaker.Actived) {
                    continue;
                }

                // Breakers are positioned by their pivot, so one fires as soon as its own point
                // crosses the line.
                if (transform.InverseTransformPoint (breaker.transform.position).y < NodeSoundCheckerPosition.y) {
                    TempRemovingTiles.Add (breaker);
                }
            }

            // Dispatch uses exact types: BreakPara advances ParagraphStt and BreakSong advances
            // PassedSong. Any other breaker type, such as the one from GenerateBreakFunction, only
            // gets Active(). Every fired breaker is then removed and destroyed.
            foreach (Break breaker in TempRemovingTiles) {
                if (breaker.GetType () == typeof(BreakPara)) {
                    HandleParagraphBreaker ((BreakPara)breaker);
                }
                if (breaker.GetType () == typeof(BreakSong)) {
                    HandleSongBreaker ((BreakSong)breaker);
                }

                breaker.Active ();

                SongBreakers.Remove (breaker);
                Destroy (breaker.gameObject);

            }

            TempRemovingTiles.Clear ();

            // check if outside playfield for piano nodes
            TempOverTiles.Clear ();
            foreach (var node in CurrentPianoTiles) {
                if (node == null) {
                    continue;
                }

                // A sound tile that is not activated and not empty fails once its bottom edge is
                // more than one PERIOD_LENGTH below the line. With a tile centre at y = -700,
                // TileLength 300, PERIOD_LENGTH 300 and the line at -660: -700 - 150 + 300 = -550
                // is not below -660, so there is no failure yet. The continue keeps a failing tile
                // out of the removal list.
                if (node.GetType ().IsSubclassOf (typeof(PianoSoundTile))) {
                    if (!((PianoSoundTile)node).IsActived && !((PianoSoundTile)node).IsEmptyNode ()) {
                        if (transform.InverseTransformPoint (node.GetComponent<RectTransform> ().position).y
                            - node.TileLength / 2f + Constant.PERIOD_LENGTH < NodeSoundCheckerPosition.y) {
                            TempOverTiles.Add (node);
                            continue;
                        }
                    }
                }
                // should move it outside playfield
                if (transform.InverseTransformPoint (node.GetComponent<RectTransform> ().position).y
                    + node.TileLength / 2f < NodeSoundCheckerPosition.y) {
                    // A tile is removed once its top edge (centre + half length) is below the
                    // line. For sound tiles, their beat length is added to PassedLength at the
                    // same moment.
                    TempRemovingTiles.Add (node);
                    // increase passed length at the same time
                    if (node.GetType ().IsSubclassOf (typeof(PianoSoundTile))) {
                        PassedLength += ((PianoSoundTile)node).CalculatedBeatLength ();
                    }
                }
            }

            // game over when has tiles out of playfield
            if (TempOverTiles.Count > 0) {
                // GameOver switches the state to Over, so scrolling stops from the next frame. The
                // return skips removal and UpdateUI for this frame.
                GameOver ();

                SoundManager.Instance.PlaySoundName_Other_FailTiles ();
                // Scrolls the container back up by one period so the missed tile is visible again,
                // and opens the game-over panel only after that tween completes.
                BounceBack (Constant.PERIOD_LENGTH, () => {
                    GameOverPanelFlow ();
                });
                return;
            }

            // remove outside tiles
            foreach (PianoTile node in TempRemovingTiles) {
                CurrentPianoTiles.Remove (node);
                Destroy (node.gameObject);
                // After each removed tile one queued node is pushed while the count is below
                // MAX_TILE_IN_PLAYSCENE, keeping the field topped up until the queue runs dry.
                if (CurrentPianoTiles.Count < Constant.MAX_TILE_IN_PLAYSCENE) {
                    PushTile ();
                }
            }

        }

        // Runs every frame, including while waiting and after game over.
        UpdateUI ();
    }

    /// <summary>
    /// Rows per second: pixel speed divided by the pixel height of one period. For example, 600
    /// px/s × 1.5 / 300 px gives 3.
    /// </summary>
    protected float CalculateTPS ()
    {
        return ScrollDownVelocity * ScrollDownSpeedScale / Constant.PERIOD_LENGTH;
    }

    /// <summary>
    /// Takes the front queued node. If its length covers at least one base beat it becomes a single
    /// tile. Otherwise it is paired with the next node into a double tile using the smaller base
    /// beat; if the queue is already empty, that short node is dropped.
    /// </summary>
    protected void PushTile ()
    {
        if (SchedulingNodes.Count == 0)
            return;

        var node = SchedulingNodes [0];
        SchedulingNodes.RemoveAt (0);

        if (node.score.MainScore.Length >= node.baseBeat) {
            GenerateSingleTile (node.score, node.baseBeat, node.period, node.lastTile);
        } else if (SchedulingNodes.Count > 0) {
            var node2 = SchedulingNodes [0];
            SchedulingNodes.RemoveAt (0);

            // The pair is placed at the first node's period and counts as a last tile if either
            // node is one. Example: baseBeat 2 and two nodes of length 1 give one double-tile row.
            GenerateDoubleTile (node.score, node2.score, Mathf.Min (node.baseBeat, node2.baseBeat), node.period, node.lastTile || node2.lastTile);
        }

    }

    /// <summary>
    /// Lane index to X: 0, 1, 2, 3 map to -240, -80, 80, 240, which are four 160-px-wide lanes
    /// centred on 0.
    /// </summary>
    protected float XByStt (int stt)
    {
        return -240f + stt * 160f;
    }

    /// <summary>
    /// Inverse of XByStt, rounding to the nearest lane centre. x = 100 gives (100 + 320) / 160 =
    /// 2.625, which truncates to lane 2. Boundaries fall at -160, 0 and 160, and the result is not
    /// clamped to 0 to 3.
    /// </summary>
    protected int SttByX (float x)
    {
        return (int)((x + 240f + 80f) / 160f);
    }

    /// <summary>
    /// Period index to the local Y of a row's bottom edge. Period 0 sits 200 px above the rect's
    /// bottom when the pivot is centred. For a rect 1280 high, period 3 with PERIOD_LENGTH 300
    /// gives 200 - 640 + 900 = 460.
    /// </summary>
    protected float PeriodYByPeriodIndex (float period)
    {
        return 200f - GetComponent<RectTransform> ().rect.size.y / 2 + period * Constant.PERIOD_LENGTH;
    }

    /// <summary>
    /// Both tiles of a double row get both scores and the same base beat, and each is linked to the
    /// other through SetPairTile.
    /// </summary>
    protected void GenerateDoubleTile (GSongScore a_score, GSongScore b_score, float baseBeat, float period, bool lastTile)
    {
        List<int> stts;

        // Alternates lane pairs: if the previous row touched lane 0 or 2 the pair goes to lanes 1
        // and 3, otherwise to 0 and 2. This way the new pair never shares a lane with a
        // single-tile previous row.
        if (PreviousSlot.Contains (0) || PreviousSlot.Contains (2)) {
            stts = new List<int> () {
                1,
                3
            };
        } else {
            stts = new List<int> () {
                0,
                2
            };
        }

        float aX = XByStt (stts [0]);
        float bX = XByStt (stts [1]);
        float y = PeriodYByPeriodIndex (period);

        var nodeLeft = Instantiate (DoubleTileModel.gameObject).GetComponent<PianoSoundTileDouble> ();
        nodeLeft.SetupWithScore (a_score, b_score, baseBeat, CurrentSong.BeatBaseTime, Constant.PERIOD_LENGTH);
        nodeLeft.transform.SetParent (NodeContainer.transform, false);
        // Tiles are positioned by their centre, so half the length is added to put the bottom edge
        // on the period line.
        nodeLeft.transform.localPosition = new Vector2 (aX, y + nodeLeft.TileLength / 2f);
        CurrentPianoTiles.Add (nodeLeft);

        var nodeRight = Instantiate (DoubleTileModel.gameObject).GetComponent<PianoSoundTileDouble> ();
        nodeRight.SetupWithScore (a_score, b_score, baseBeat, CurrentSong.BeatBaseTime, Constant.PERIOD_LENGTH);
        nodeRight.transform.SetParent (NodeContainer.transform, false);
        nodeRight.transform.localPosition = new Vector2 (bX, y + nodeLeft.TileLength / 2f);
        CurrentPianoTiles.Add (nodeRight);

        nodeLeft.SetPairTile (nodeRight);
        nodeRight.SetPairTile (nodeLeft);

        nodeLeft.LastTile = lastTile;
        nodeRight.LastTile = lastTile;

        // Both lanes are recorded so the next row avoids the two of them.
        PreviousSlot.Clear ();
        PreviousSlot.Add (stts [0]);
        PreviousSlot.Add (stts [1]);
    }

    /// <summary>
    /// The score length is compared with the base beat: exactly one beat makes a short tile, longer
    /// makes a long tile, and shorter only logs, since PushTile routes shorter nodes to double
    /// tiles first.
    /// </summary>
    protected void GenerateSingleTile (GSongScore score, float baseBeat, float period, bool lastTile)
    {
        if (score.MainScore.Length == baseBeat) {
            GenerateShortTile (score, baseBeat, period, lastTile);
        } else if (score.MainScore.Length > baseBeat) {
            GenerateLongTile (score, baseBeat, period, lastTile);
        } else {
            Debug.LogWarning ("Oh no, something wrong, check it immediately");
        }
    }

    /// <summary>
    /// Places a short tile in a given lane and makes that lane the only entry in PreviousSlot.
    /// </summary>
    protected void GenerateShortTile (GSongScore score, float baseBeat, float period, bool lastTile, int xIndex)
    {
        float x = XByStt (xIndex);
        float y = PeriodYByPeriodIndex (period);
        var node = Instantiate (ShortTileModel.gameObject).GetComponent<PianoSoundTileShort> ();
        node.SetupWithScore (score, baseBeat, CurrentSong.BeatBaseTime, Constant.PERIOD_LENGTH);
        node.transform.SetParent (NodeContainer.transform, false);
        node.transform.localPosition = new Vector2 (x, y + node.TileLength / 2f);
        node.LastTile = lastTile;
        CurrentPianoTiles.Add (node);

        PreviousSlot.Clear ();
        PreviousSlot.Add (xIndex);
    }

    /// <summary>
    /// Rolls Random.Range(0, 100), which returns 0 to 99, against GIFT_TILE_PERCENT; the &lt;=
    /// comparison gives a chance of (percent + 1) in 100. On a hit, the row gets the short tile
    /// plus one gift tile in the alternating lane pair. On a miss, a single short tile goes into a
    /// lane the previous row did not use.
    /// </summary>
    protected void GenerateShortTileWithGiftTile (GSongScore score, float baseBeat, float period, bool lastTile)
    {
        bool needGift = false;

        if (PassedSong >= 0) {
            if (UnityEngine.Random.Range (0, 100) <= Constant.GIFT_TILE_PERCENT) {
                needGift = true;
            }
        }

        if (needGift) {
            List<int> stts;

            if (PreviousSlot.Contains (0) || PreviousSlot.Contains (2)) {
                stts = new List<int> () {
                    1,
                    3
                };
            } else {
                stts = new List<int> () {
                    0,
                    2
                };
            }

            int shortStt = -1;
            int longStt = -1;

            // Picks which lane of the pair holds the short tile, with 51 of 100 rolls choosing the
            // first lane.
            if (UnityEngine.Random.Range (0, 100) <= 50) {
                shortStt = stts [0];
                longStt = stts [1];
            } else {
                longStt = stts [0];
                shortStt = stts [1];
            }

            GenerateShortTile (score, baseBeat, period, lastTile, shortStt);

            var giftType = RandomGiftType ();
            // Calls the lane-specific overload, so exactly one gift tile is added in the other
            // lane of the pair, one period long.
            GenerateGiftTile (giftType, RandomValueOfGiftType (giftType), longStt, period, Constant.PERIOD_LENGTH);

            // GenerateShortTile has just reset PreviousSlot to the short tile's lane, so the gift
            // lane is added to make the next row avoid both.
            PreviousSlot.Add (longStt);
        } else {
            List<int> possibleSlots = new List<int> () {
                0,
                1,
                2,
                3
            };

            foreach (var oldStt in PreviousSlot) {
                possibleSlots.Remove (oldStt);
            }

            var sttArr = GMath.RandomSelectedIntFromList (possibleSlots, 1);

            // If the helper returns no lane, the row is skipped and PreviousSlot is left
            // unchanged.
            if (sttArr.Count == 0) {
                return;
            }

            int stt = sttArr [0];

            GenerateShortTile (score, baseBeat, period, lastTile, stt);
        }
    }

    /// <summary>
    /// Same lane choice as the no-gift branch of GenerateShortTileWithGiftTile, without any gift
    /// roll.
    /// </summary>
    protected void GenerateShortTileNoneGiftTile (GSongScore score, float baseBeat, float period, bool lastTile)
    {
        List<int> possibleSlots = new List<int> () {
            0,
            1,
            2,
            3
        };

        foreach (var oldStt in PreviousSlot) {
            possibleSlots.Remove (oldStt);
        }

        var sttArr = GMath.RandomSelectedIntFromList (possibleSlots, 1);

        if (sttArr.Count == 0) {
            return;
        }

        int stt = sttArr [0];

        GenerateShortTile (score, baseBeat, period, lastTile, stt);
    }

    /// <summary>
    /// Empty in this class, so GenerateSingleTile places no short tile unless a derived class
    /// overrides this.
    /// </summary>
    protected virtual void GenerateShortTile (GSongScore score, float baseBeat, float period, bool lastTile)
    {

    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so each range is widened by one to
    /// include its MAX constant. RANDOM returns 1, and any other type returns 0.
    /// </summary>
    protected int RandomValueOfGiftType (GiftType giftType)
    {
        switch (giftType) {
        case GiftType.DIAMOND:
            return UnityEngine.Random.Range (Constant.GIFT_TILE_DIAMOND_MIN, Constant.GIFT_TILE_DIAMOND_MAX + 1);
        case GiftType.LIFE:
            return UnityEngine.Random.Range (Constant.GIFT_TILE_LIFE_MIN, Constant.GIFT_TILE_LIFE_MAX + 1);
        case GiftType.MUSIC_BIG:
            return UnityEngine.Random.Range (Constant.GIFT_TILE_BIG_MUSIC_MIN, Constant.GIFT_TILE_BIG_MUSIC_MAX + 1);
        case GiftType.MUSIC_SMALL:
            return UnityEngine.Random.Range (Constant.GIFT_TILE_SMALL_MUSIC_MIN, Constant.GIFT_TILE_SMALL_MUSIC_MAX + 1);
        case GiftType.RANDOM:
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// The checks run in sequence, each with a fresh roll: diamond, then music (split 51/49
    /// small/big), then life, then RANDOM. If all of them miss, one of MUSIC_BIG, LIFE or DIAMOND is
    /// taken.
    /// </summary>
    protected GiftType RandomGiftType ()
    {
        if (UnityEngine.Random.Range (0, 100) <= Constant.GIFT_TILE_DIAMOND_PERCENT) {
            return GiftType.DIAMOND;
        }

        if (UnityEngine.Random.Range (0, 100) <= Constant.GIFT_TILE_MUSIC_PERCENT) {
            if (UnityEngine.Random.Range (0, 100) <= 50) {
                return GiftType.MUSIC_SMALL;
            }

            return GiftType.MUSIC_BIG;
        }

        if (UnityEngine.Random.Range (0, 100) <= Constant.GIFT_TILE_LIFE_PERCENT) {
            return GiftType.LIFE;
        }

        if (UnityEngine.Random.Range (0, 100) <= Constant.GIFT_TILE_RANDOM_PERCENT) {
            return GiftType.RANDOM;
        }

        List<int> possibleRandom = new List<int> () {
            (int)GiftType.MUSIC_BIG,
            (int)GiftType.LIFE,
            (int)GiftType.DIAMOND
        };

        return (GiftType)GMath.RandomSelectedIntFromList (possibleRandom, 1) [0];
    }

    /// <summary>
    /// Same staged rolls as RandomGiftType without the RANDOM stage; UserClickOnGiftTile uses it so
    /// a tapped RANDOM gift always resolves to a concrete type.
    /// </summary>
    protected GiftType RandomGiftTypeWithNoRandom ()
    {
        if (UnityEngine.Random.Range (0, 100) <= Constant.GIFT_TILE_DIAMOND_PERCENT) {
            return GiftType.DIAMOND;
        }

        if (UnityEngine.Random.Range (0, 100) <= Constant.GIFT_TILE_MUSIC_PERCENT) {
            if (UnityEngine.Random.Range (0, 100) <= 50) {
                return GiftType.MUSIC_SMALL;
            }

            return GiftType.MUSIC_BIG;
        }

        if (UnityEngine.Random.Range (0, 100) <= Constant.GIFT_TILE_LIFE_PERCENT) {
            return GiftType.LIFE;
        }

        List<int> possibleRandom = new List<int> () {
            (int)GiftType.MUSIC_BIG,
            (int)GiftType.LIFE,
            (int)GiftType.DIAMOND
        };

        return (GiftType)GMath.RandomSelectedIntFromList (possibleRandom, 1) [0];
    }

    /// <summary>
    /// Chooses a lane not used by the previous row, places a long tile whose length comes from
    /// SetupWithScore, and records that lane.
    /// </summary>
    protected void GenerateLongTile (GSongScore score, float baseBeat, float period, bool lastTile)
    {
        List<int> possibleSlots = new List<int> () {
            0,
            1,
            2,
            3
        };

        foreach (var oldStt in PreviousSlot) {
            possibleSlots.Remove (oldStt);
        }

        var sttArr = GMath.RandomSelectedIntFromList (possibleSlots, 1);

        int stt = sttArr [0];

        float x = XByStt (stt);
        float y = PeriodYByPeriodIndex (period);

        var node = Instantiate (LongTileModel.gameObject).GetComponent<PianoSoundTileLong> ();
        node.SetupWithScore (score, baseBeat, CurrentSong.BeatBaseTime, Constant.PERIOD_LENGTH);
        node.transform.SetParent (NodeContainer.transform, false);
        node.transform.localPosition = new Vector2 (x, y + node.TileLength / 2f);
        node.LastTile = lastTile;
        CurrentPianoTiles.Add (node);

        PreviousSlot.Clear ();
        PreviousSlot.Add (sttArr [0]);
    }

    /// <summary>
    /// Adds a red tile of the given length at a container-local point; it joins CurrentPianoTiles
    /// like any other tile.
    /// </summary>
    protected void GenerateFailTileAtLocalPosition (Vector2 localPosition, float length)
    {
        var node = Instantiate (RedTileModel.gameObject).GetComponent<PianoRedTile> ();
        node.SetLength (length);
        node.transform.SetParent (NodeContainer.transform, false);
        node.transform.localPosition = localPosition;

        CurrentPianoTiles.Add (node);
    }

    /// <summary>
    /// Places a horizontally centred rest tile whose bottom edge sits on the given period; it is
    /// not a sound tile, so it can never trigger a failure in Update.
    /// </summary>
    protected void GenerateRestTile (float period, float length)
    {
        float y = PeriodYByPeriodIndex (period);

        var node = Instantiate (RestTileModel.gameObject).GetComponent<PianoRestTile> ();
        node.SetLength (length);
        node.transform.SetParent (NodeContainer.transform, false);
        node.transform.localPosition = new Vector2 (0, y + node.TileLength / 2f);
        CurrentPianoTiles.Add (node);
    }

    /// <summary>
    /// The start tile goes into lane 1 or 2 (51 of 100 rolls choose 1), and that lane is recorded
    /// so the first song row avoids it.
    /// </summary>
    protected void GenerateStartTile (float period, float length)
    {
        int stt = UnityEngine.Random.Range (0, 100) <= 50 ? 1 : 2;
        float x = XByStt (stt);
        float y = PeriodYByPeriodIndex (period);

        var node = Instantiate (StartTileModel.gameObject).GetComponent<PianoStartTile> ();
        node.SetLength (length);
        node.transform.SetParent (NodeContainer.transform, false);
        node.transform.localPosition = new Vector2 (x, y + node.TileLength / 2f);
        CurrentPianoTiles.Add (node);

        PreviousSlot.Clear ();
        PreviousSlot.Add (stt);
    }

    /// <summary>
    /// Puts one or two gift tiles in one row: Random.Range(1, 3) yields 1 or 2, and the lanes are
    /// drawn from all four. PreviousSlot is not read or written.
    /// </summary>
    protected void GenerateGiftTile (GiftType giftType, int value, float period, float length)
    {
        List<int> possibleSlots = new List<int> () {
            0,
            1,
            2,
            3
        };

        var sttArr = GMath.RandomSelectedIntFromList (possibleSlots, UnityEngine.Random.Range (1, 3));

        foreach (var stt in sttArr) {
            GenerateGiftTile (giftType, value, stt, period, length);
        }

    }

    /// <summary>
    /// Places one gift tile with its type and value in the given lane, bottom edge on the period
    /// line.
    /// </summary>
    protected void GenerateGiftTile (GiftType giftType, int value, int xStt, float period, float length)
    {
        float x = XByStt (xStt);
        float y = PeriodYByPeriodIndex (period);

        var node = Instantiate (GiftTileModel.gameObject).GetComponent<PianoGiftTile> ();
        node.Setup (giftType, value);
        node.SetLength (length);
        node.transform.SetParent (NodeContainer.transform, false);
        node.transform.localPosition = new Vector2 (x, y + node.TileLength / 2f);
        CurrentPianoTiles.Add (node);
    }

    /// <summary>
    /// Only queues the node; no object exists until PushTile turns it into a tile.
    /// </summary>
    protected void ScheduleTile (GSongScore score, float baseBeat, float period, bool lastTile)
    {
        var node = new SchedulingGScoreNode ();
        node.score = score;
        node.baseBeat = baseBeat;
        node.period = period;
        node.lastTile = lastTile;

        SchedulingNodes.Add (node);
    }

    /// <summary>
    /// Breakers are placed at the period line itself (not offset by a length) and fire when their
    /// pivot crosses the checker line in Update.
    /// </summary>
    public void GenerateBreakFunction (float period, UnityAction callback)
    {
        var node = Instantiate (BreakFunctionModel).GetComponent<BreakFunction> ();
        node.transform.SetParent (NodeContainer.transform, false);
        node.transform.localPosition = new Vector2 (0f, PeriodYByPeriodIndex (period));
        node.SetCallbackFunction (callback);

        SongBreakers.Add (node);
    }

    /// <summary>
    /// Carries the paragraph to its breaker; when it fires, HandleParagraphBreaker advances
    /// ParagraphStt.
    /// </summary>
    public void GenerateParabreak (GSongParagraph paragraph, float period)
    {
        var node = Instantiate (ParaBreakModel).GetComponent<BreakPara> ();
        node.transform.SetParent (NodeContainer.transform, false);
        node.transform.localPosition = new Vector2 (0f, PeriodYByPeriodIndex (period));
        node.SetupWithParagraph (paragraph);
       
        SongBreakers.Add (node);
    }

    public void GenerateSongbreak (float period)
    {
        var node = Instantiate (SongBreakModel).GetComponent<BreakSong> ();
        node.transform.SetParent (NodeContainer.transform, false);
        node.transform.localPosition = new Vector2 (0f, PeriodYByPeriodIndex (period));

        SongBreakers.Add (node);
    }

    public float SpeedScale {
        get {
            return ScrollDownSpeedScale;
        }
    }

    /// <summary>
    /// Applies the scale immediately and reports it to GameEffect.
    /// </summary>
    protected void SetupSpeedScale (float scale)
    {
        ScrollDownSpeedScale = scale;
        // Test big fps callback
        GameEffect.Instance.SetTestSpeedScale (ScrollDownSpeedScale);
    }

    /// <summary>
    /// With continuous false the scale changes at once and the target is synced to it. With
    /// continuous true only the target is stored, and the current scale stays as it is unless
    /// UpdateSpeed moves it.
    /// </summary>
    protected void SetupSpeedScale (float scale, bool continuous)
    {
        if (continuous == false) {
            SetupSpeedScale (scale);
            ScrollDownTargetSpeedScale = scale;
        } else {
            ScrollDownTargetSpeedScale = scale;
        }
    }
    /// <summary>
    /// Immediately spawns GIFTING_PERIOD rows of small-music gifts, one to two tiles per row via
    /// the four-argument GenerateGiftTile overload, starting at fromPeriod. It then advances
    /// CurrentSchedulingPeriod past them.
    /// </summary>
    protected void ScheduleGiftTileWhenFinishFirstSong (float fromPeriod)
    {
        if (fromPeriod < CurrentSchedulingPeriod) {
            Debug.Log ("Something wrong, period invalid");
            return;
        }

        for (int i = 0; i < Constant.GIFTING_PERIOD; ++i) {
            GenerateGiftTile (GiftType.MUSIC_SMALL, Constant.GIFT_TILE_MUSIC_WHEN_FINISH_SONG, fromPeriod + i, Constant.PERIOD_LENGTH);
        }

        CurrentSchedulingPeriod = fromPeriod + Constant.GIFTING_PERIOD;
    }

    protected void ScheduleGScoreWithSong (GSong song, float fromPeriod)
    {
        // Refuses to lay out a song that would start before content already scheduled.
        if (fromPeriod < CurrentSchedulingPeriod) {
            Debug.Log ("Something wrong, period invalid");
            return;
        }

        float songPeriod = fromPeriod;
        float generatingPeriod = fromPeriod;

        foreach (var paragraph in song.Paragraphs) {
            // Breakers and the rest tile are instantiated now, while the note rows are only
            // queued. songPeriod follows paragraph starts from each paragraph's total length, and
            // generatingPeriod follows note rows node by node.
            GenerateParabreak (paragraph, songPeriod);
            songPeriod += paragraph.Length () / paragraph.BaseBeats;

            var lastGScore = paragraph.Nodes.Last ();

            foreach (var gscore in paragraph.Nodes) {
                // Each node starts at the running period and advances it by its length in base
                // beats; the last node of each paragraph is flagged. With BaseBeats 2 and node
                // lengths 2, 4, 2 starting at period 1, the rows land at 1, 2 and 4, and the next
                // paragraph starts at 5.
                ScheduleTile (gscore, paragraph.BaseBeats, generatingPeriod, gscore == lastGScore);
                    
                generatingPeriod += gscore.MainScore.Length / paragraph.BaseBeats;
            }
        }

        // After the last paragraph a song breaker and a rest tile RESTING_PERIOD periods long are
        // placed, and the scheduling cursor ends past the rest.
        GenerateSongbreak (songPeriod);

        GenerateRestTile (songPeriod, Constant.RESTING_PERIOD * Constant.PERIOD_LENGTH);

        songPeriod += Constant.RESTING_PERIOD;

        CurrentSchedulingPeriod = songPeriod;
    }

    /// <summary>
    /// Period 0 holds the start tile and the song begins at period 1. The loop calls PushTile
    /// MAX_TILE_IN_PLAYSCENE times, which can consume more nodes than that when double tiles form,
    /// and does nothing once the queue is empty.
    /// </summary>
    public void SetupWithSong (Song song)
    {
        GenerateStartTile (0f, Constant.PERIOD_LENGTH);

        CurrentSong = GSong.ParseFromSong (song);

        // schedule playing
        ScheduleGScoreWithSong (CurrentSong, 1);

        for (int i = 0; i < Constant.MAX_TILE_IN_PLAYSCENE; ++i) {
            PushTile ();
        }

    }

    /// <summary>
    /// Invokes the callback after OVER_PANEL_DELAY seconds using a DOTween sequence; a null
    /// callback is skipped.
    /// </summary>
    public void PushOverCallback (UnityAction callback)
    {
        Sequence seq = DOTween.Sequence ();

        seq.AppendInterval (Constant.OVER_PANEL_DELAY);
        seq.AppendCallback (() => {
            if (callback != null)
                callback ();
        });
    }

    public void BounceBack (float length, UnityAction callback)
    {
        Sequence seq = DOTween.Sequence ();

        // Moves the container up by |length| relative to where it is, at a constant rate. Duration
        // is length / BOUNCE_BACK_VELOCITY, so 300 px at 600 px/s takes 0.5 s.
        seq.Append (NodeContainer.transform.DOLocalMoveY (Mathf.Abs (length), length / Constant.BOUNCE_BACK_VELOCITY).SetRelative (true).SetEase (Ease.Linear));
        seq.AppendCallback (() => {
            if (callback != null)
                callback ();
        });
    }

    /// <summary>
    /// Setting this above zero is what lets Update start scrolling.
    /// </summary>
    protected void SetScrollDownVelocity (float velocity)
    {
        ScrollDownVelocity = velocity;
        // Test big fps callback
        GameEffect.Instance.SetSpeed (velocity);
    }

    /// <summary>
    /// Acts only while Playing, so a second failure in the same frame or later does nothing. It
    /// locks all derived-type tiles and releases any long tile that is still being held.
    /// </summary>
    protected virtual void GameOver ()
    {
        if (CurrentState != GameState.Playing) {
            return;
        }

        CurrentState = GameState.Over;
        foreach (var node in CurrentPianoTiles) {
            if (node.GetType ().IsSubclassOf (typeof(PianoTile))) {
                node.SetUserInteractive (false);
            }
              
            if (node.GetType () == typeof(PianoSoundTileLong) && ((PianoSoundTileLong)node).IsPressing) {
                ((PianoSoundTileLong)node).StopPressing (true);
            }
        }
    }

    protected virtual void GameOverPanelFlow ()
    {
        Debug.LogWarning ("Something wrong, please override it");
    }

    /// <summary>
    /// Keeps a counter in PlayerPrefs. With BigAdDelay 2, calls read 0, 1, 2 and the third call
    /// shows the interstitial and resets to 0. A negative delay never shows and the counter keeps
    /// climbing. A no-ad purchase just resets the counter.
    /// </summary>
    protected void ShowBigAdFlow ()
    {
        if (UserDataManager.Instance.DidUserBuyNoAd ()) {
            PlayerPrefs.SetInt ("InterstitalAdCount", 0);
            PlayerPrefs.Save ();
            return;
        }
        int counter = PlayerPrefs.GetInt ("InterstitalAdCount", 0);
        if (counter >= InhouseSDK.Instance.BigAdDelay && InhouseSDK.Instance.BigAdDelay >= 0) {
            InhouseSDK.Instance.ShowInterstitialFlow ();
            PlayerPrefs.SetInt ("InterstitalAdCount", 0);
            PlayerPrefs.Save ();
        } else {
            PlayerPrefs.SetInt ("InterstitalAdCount", counter + 1);
            PlayerPrefs.Save ();
        }
    }

    /// <summary>
    /// Accepted only while Waiting. The state is switched to Playing before the song check, so a
    /// null song leaves the game Playing with zero velocity.
    /// </summary>
    public virtual void StartGame ()
    {
        if (CurrentState != GameState.Waiting) {
            return;
        }

        CurrentState = GameState.Playing;
        if (CurrentSong == null) {
            Debug.Log ("Something wrong, the current song is null");
            return;
        }

        // Pixels per second that cover one period per base beat of the first paragraph.
        // PERIOD_LENGTH 300, BeatBaseTime 0.25 and BaseBeats 2 give 300 / 0.25 / 2 = 600 px/s.
        SetScrollDownVelocity (Constant.PERIOD_LENGTH / CurrentSong.BeatBaseTime / CurrentSong.Paragraphs [0].BaseBeats);
        SetupSpeedScale (CalculateSpeedScaleDueToParagraphStt (ParagraphStt), false);

        // enable all tile push sound
        foreach (var node in CurrentPianoTiles) {
            if (node.GetType ().IsSubclassOf (typeof(PianoTile))) {
                node.SetUserInteractive (true);
            }
        }
    }

    /// <summary>
    /// Screen Y grows upward from the bottom. A press above SCREEN_FAIL_PERCENT of the screen
    /// height during play marks a red tile, ends the game and opens the panel after
    /// OVER_PANEL_DELAY.
    /// </summary>
    public void OnPointerDown (BaseEventData data)
    {
        PointerEventData pointerData = (PointerEventData)data;

        if (pointerData.position.y > Screen.height * Constant.SCREEN_FAIL_PERCENT && CurrentState == GameState.Playing) {
            GenerateFailTileAtScreenPosition (pointerData.position);
            GameOver ();

            PushOverCallback (() => {
                GameOverPanelFlow ();
            });
        }
    }

    protected void GenerateFailTileAtScreenPosition (Vector2 screenPosition)
    {
        // find the tile position
        Vector2 localPosition;

        // Converts the press into container-local space so it can be compared with tile positions,
        // which scroll with the container.
        RectTransformUtility.ScreenPointToLocalPointInRectangle (NodeContainer.GetComponent<RectTransform> (), screenPosition, GameCamera, out localPosition);

        foreach (var node in CurrentPianoTiles) {
            // Takes the first tile in list order whose vertical span contains the press; if none
            // matches, no red tile is made.
            if (node.transform.localPosition.y - node.TileLength / 2 < localPosition.y) {
                if (node.transform.localPosition.y + node.TileLength / 2 > localPosition.y) {
                    // found it 
                    float x1 = XByStt (SttByX (localPosition.x));
                    float y1 = node.transform.localPosition.y;

                    // The red tile snaps to the lane nearest the press and copies the matched
                    // tile's centre Y and length, so it lines up with that row.
                    GenerateFailTileAtLocalPosition (new Vector2 (x1, y1), node.TileLength);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Scoring hooks: derived classes add score and react to lastTile; these base versions only
    /// log.
    /// </summary>
    public virtual void UserGetSmallScore (int score, bool lastTile)
    {
        Debug.LogWarning ("Something wrong, please override it");
    }

    public virtual void UserGetBigScore (int score, bool lastTile)
    {
        Debug.LogWarning ("Something wrong, please override it");
    }

    public void UserClickStartTile ()
    {
        StartGame ();
    }

    public void UserClickOnGiftTile (GiftType giftType, int value, Vector2 screenPos)
    {
        var type = GiftType.UNKNOWN;
        var v = value;

        // A RANDOM gift is resolved at tap time into a concrete type and a freshly rolled value.
        // Any other type passes its stored value through unchanged.
        if (giftType == GiftType.RANDOM) {
            type = RandomGiftTypeWithNoRandom ();
            v = RandomValueOfGiftType (type);
        } else {
            type = giftType;
            v = value;
        }

        UserReceiveGift (type, v, screenPos);
    }

    protected void UserReceiveGift (GiftType giftType, int value, Vector2 screenPos)
    {
        GameEffect.Instance.GenerateGiftEffect (giftType, value, screenPos);

        // Both music sizes change the same balance and differ only in value range. RANDOM and
        // UNKNOWN reach the default branch and only log, after the effect has already been shown.
        switch (giftType) {
        case GiftType.MUSIC_SMALL:
            UserDataManager.Instance.UserChangeMusic (value);
            break;
        case GiftType.MUSIC_BIG:
            UserDataManager.Instance.UserChangeMusic (value);
            break;
        case GiftType.LIFE:
            UserDataManager.Instance.UserChangeLife (value);
            break;
        case GiftType.DIAMOND:
            UserDataManager.Instance.UserChangeDiamond (value);
            break;
        default:
            Debug.LogWarning ("Wrong logic, check it");
            break;
        }
    }
}
