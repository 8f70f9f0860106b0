/*
 * Holds the game's tunable values as public static fields, grouped into application, sound,
 * play-song and scroll-view regions plus user limits. None of them is const or readonly, so any
 * code can change them at runtime. Other classes read them directly, for example NLANG for the
 * default language and OLUserManager for the listed-user share.
 */
using UnityEngine;

public class Constant {

	#region Application config
	public static bool TEST_MODE = false;
	/// <summary>
	/// NLANG uses this only as the fallback when PlayerPrefs holds no saved language; it is cast to
	/// int for that lookup.
	/// </summary>
	public static NLanguage DEFAULT_LANGUAGE = NLanguage.EN;

    public static string DEFAULT_SONG_ID = "227";
	/// <summary>
	/// Compared with Random.Range(0, 100), an integer from 0 to 99, so 20 means the values 0 to 19
	/// (20 of the 100 outcomes) produce a user from the built-in list.
	/// </summary>
	public static float OL_REAL_USER_PERCENT = 20f;

    public static int FB_LOGIN_DIAMOND = 10;
    public static int FB_INVITE_DIAMOND = 5;

    public static int LIFE_COST_PER_SONG = 1;
    public static int LIFE_COST_PER_BEGINNER_CHALLENGE = 2;
    public static int LIFE_COST_PER_SKILLED_CHALLENGE = 3;
    public static int LIFE_COST_PER_MASTER_CHALLENGE = 4;
    public static int DIAMOND_COST_PER_ONLINE_BATTLE = 2;

    /// <summary>
    /// Unlock levels step by two (2, 4, 6), while the matching life costs above step by one (2, 3,
    /// 4).
    /// </summary>
    public static int LEVEL_REQUIRE_BEGINNER_CHALLENGE = 2;
    public static int LEVEL_REQUIRE_SKILLED_CHALLENGE = 4;
    public static int LEVEL_REQUIRE_MASTERED_CHALLENGE = 6;
    public static int LEVEL_REQUIRE_OLBATTLE = 2;

	public static float INTRO_FADE_OUT_TIME = 0.8f;
	public static float INTRO_FADE_IN_TIME = 0.8f;

    public static float GENERAL_FADE_OUT_TIME = 0.5f;
    public static float GENERAL_FADE_IN_TIME = 0.5f;

    public static float SPLASH_DELAY = 2f;
    public static float INTRO_DELAY = 3f;

    public static float ONLINE_ROOM_WAITING_TIME_MAX = 5f;

	public static float ONLINE_BATTLE_MAX_WAITING_TIME = 5f;
    
    public static int ONLINE_MAX_USERS = 4;
    public static float ONLINE_WIN_PERCENT = 35f;

    public static float ONLINE_BATTLE_ME_WIN_CIRCLE_MIN_TIME = 7f;
    public static float ONLINE_BATTLE_ME_WIN_CIRCLE_MAX_TIME = 30f;

    public static float ONLINE_BATTLE_ME_LOSE_CIRCLE_MIN_TIME = 10f;
    public static float ONLINE_BATTLE_ME_LOSE_CIRCLE_MAX_TIME = 80f;

    public static float SCREEN_FAIL_PERCENT = 0.125f;

    public static int DIAMOND_WATCH_VIDEO = 1;
    #endregion

    #region Sound config
    public static float MAIN_BOARD_VOLUME = 1.0f;
    public static float SUB_BOARD_VOLUME = 0.9f;
    public static float OTHER_SOUND_VOLUME = 0.5f;

    public static float NODE_SOUND_CHECKER_DELTA = 150f;
    #endregion

    #region Play Song config
    public static float TPS_MILSTONE_TO_CALCULATE_EXP = 5.6f;
    public static int MAX_TILE_IN_PLAYSCENE = 14;
    public static int APPLICATION_FRAME_RATE = 60;
    public static float PERIOD_LENGTH = 240f;
    public static float PERIOD_LENGTH_EXTRAS = 240f;
	public static float BOUNCE_BACK_VELOCITY = 500.0f;
	/// <summary>
	/// Numeric format string: with it 9.125f prints as "9.125" and 10.25f as "10.250", always with
	/// three decimals.
	/// </summary>
	public static string CHAlLENGE_FLOAT_FORMAT = "0.000";
	public static float REST_TIME_WHEN_PLAY_SONG = 0.5f;
	public static float OVER_PANEL_DELAY = 1.5f;

	public static int MAX_STAR_LEVEL = 6;

    /// <summary>
    /// Unlike the next four values, this is a fraction, not a percent: 1.4f / 100 evaluates to
    /// 0.014.
    /// </summary>
    public static float GIFT_TILE_PERCENT = 1.4f / 100;
    /// <summary>
    /// These four shares add up to 100 (5 + 50 + 30 + 15).
    /// </summary>
    public static float GIFT_TILE_DIAMOND_PERCENT = 5f; // 5%
    public static float GIFT_TILE_MUSIC_PERCENT = 50f; // 50%
    public static float GIFT_TILE_LIFE_PERCENT = 30f; // 30%
    public static float GIFT_TILE_RANDOM_PERCENT = 15f; // 15%

    /// <summary>
    /// Where a min equals its max, as for diamonds and lives below, the amount is fixed at 1.
    /// </summary>
    public static int GIFT_TILE_SMALL_MUSIC_MIN = 2;
    public static int GIFT_TILE_SMALL_MUSIC_MAX = 10;
    public static int GIFT_TILE_BIG_MUSIC_MIN = 4;
    public static int GIFT_TILE_BIG_MUSIC_MAX = 20;
    public static int GIFT_TILE_DIAMOND_MIN = 1;
    public static int GIFT_TILE_DIAMOND_MAX = 1;
    public static int GIFT_TILE_LIFE_MIN = 1;
    public static int GIFT_TILE_LIFE_MAX = 1;
    public static int GIFT_TILE_MUSIC_WHEN_FINISH_SONG = 1;

    public static float FIRST_PARAGRAPH_SPEED_SCALE = 0.9f;
    public static float SECOND_PARAGRAPH_SPEED_SCALE = 1.1f;
    public static float THRID_PARAGRAPH_SPEED_SCALE = 1.3f;
    public static float AFTER_PARAGRAPH_SPEED_INCREASE = 0.2f;

    public static float RESTING_TIME = 0.5f;
    public static float RESTING_PERIOD = 6f;

    public static float GIFTING_PERIOD = 20f;
    /// <summary>
    /// Static initializers run in text order, so PERIOD_LENGTH is already 240 here and this becomes
    /// 480. It is computed only once, so later changes to PERIOD_LENGTH at runtime do not update
    /// it.
    /// </summary>
    public static float GIFT_SCROLLING_SPEED = PERIOD_LENGTH * 2f;

    /// <summary>
    /// Stored as fractions by dividing by 100: 0.01, 0.012 and 0.014, and 0.01 again for battle
    /// mode.
    /// </summary>
    public static float BEGINNER_CHALLENGE_SPEED_SCALE_ALPHA = 1f / 100;
    public static float SKILLED_CHALLENGE_SPEED_SCALE_ALPHA = 1.2f / 100;
    public static float MASTER_CHALLENGE_SPEED_SCALE_ALPHA = 1.4f / 100;
    public static float BATTLE_MODE_SPEED_SCALE_ALPHA = 1f / 100;

    public static float SCALE_DELTA_CHANGE = 0.4f;

    public static float PRESS_EFFECT_DELTA = 110f;
    public static float PRESS_FINISH_DELTA = 60f;
    public static float PRESS_ON_DELTA_RATIO = 2.2f;
    public static float SCORE_FADING_TIME = 0.5f;

    public static float STAR_EFFECT_BASE_SPEED = 0.05f;

    public static float TOP_LABEL_BASE_SPEED = 0.1f;

    public static float TOP_LABEL_SMALL_BUMP_SCALE = 1.1f;
    public static float TOP_LABEL_BIG_BUMP_SCALE = 1.4f;
    #endregion

	public static int USER_DEFAULT_LIFE = 8;
	public static int USER_MAX_FREE_LIFE = 32;
	public static int USER_MAX_LEVEL = 80;

    public static int TIME_TO_REWIND_A_LIFE = 150;

    /// <summary>
    /// World's best taps per second for each challenge; a better own best is shown instead.
    /// </summary>
    public static float BEGINNER_WORLD_RECORD = 9.125f;
    public static float SKILLED_WORLD_RECORD = 10.250f;
    public static float MASTER_WORLD_RECORD = 11.375f;

    #region Scroll view config
    public static float SCROLL_EFFECT_CD_ROTATION = 180;
    public static float SCROLL_EFFECT_CD_SCALE = 2;

    public static float EXPAND_COLLAPSE_ITEM_SPEED = 0.2f;

    public static float HOME_ITEM_PADDING = 14;
    public static float ITEM_SUB_PADDING = 10;
    public static float SCROLL_END_PADDING = 150;
    public static float FOLLOW_ITEM_SPEED = 20;

    public static string ACTION_TAG_PLAYING_SONG = "PLAYING_SONG";
    #endregion
}
