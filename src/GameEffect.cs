/*
 * Holds the gameplay overlay. It has a top label for score and event text with a scale bump, and
 * debug labels for speed scale, language, FPS, mode, experience and speed that are shown only in
 * test mode. It also handles star generation and gift pickups. A gift pickup spawns a floating
 * icon at the screen point and bumps the shared gift value display.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GameEffect : SingletonMono<GameEffect> {
  public Text TopLabel;
  public Text SpeedScaleLabel;
  public Text LanguageLabel;
  public Text FPSLabel;
  public Text GameModeLabel;
  public Text ExpLabel;
  public Text ScrollDownLabel;

  public LevelEffect LevelEffectFunc;
  public GiftEffect GiftEffectModel;
  public GiftEffectValue TheGiftEffectValue;

  /// <summary>
  /// The debug labels are visible only when TEST_MODE is on. Their setters still write text when
  /// the labels are hidden.
  /// </summary>
  void Awake() {
    if (Constant.TEST_MODE) {
      SpeedScaleLabel.gameObject.SetActive(true);
      LanguageLabel.gameObject.SetActive(true);
      FPSLabel.gameObject.SetActive(true);
      GameModeLabel.gameObject.SetActive(true);
      ExpLabel.gameObject.SetActive(true);
      ScrollDownLabel.gameObject.SetActive(true);
    } else {
      SpeedScaleLabel.gameObject.SetActive(false);
      LanguageLabel.gameObject.SetActive(false);
      FPSLabel.gameObject.SetActive(false);
      GameModeLabel.gameObject.SetActive(false);
      ExpLabel.gameObject.SetActive(false);
      ScrollDownLabel.gameObject.SetActive(false);
    }
  }

  void Start () {
  }
  
  void Update () {
  }

  public void GenerateStars(int level) {
    // Levels above MAX_STAR_LEVEL are ignored; there is no lower bound check here.
    if (level > Constant.MAX_STAR_LEVEL) return;
    LevelEffectFunc.GenerateStars(level);
  }

  public void SetGameMode(GameMode gMode) {
    // A mode without a case leaves the label's previous text.
    switch(gMode) {
      case GameMode.PlayMode:
        this.GameModeLabel.text = "Game Mode: Play";
        break;
      case GameMode.BeginnerMode:
        this.GameModeLabel.text = "Game Mode: Beginner";
        break;
      case GameMode.SkilledMode:
        this.GameModeLabel.text = "Game Mode: Skilled";
        break;
      case GameMode.MasterMode:
        this.GameModeLabel.text = "Game Mode: Master";
        break;
      case GameMode.BattleMode:
        this.GameModeLabel.text = "Game Mode: Battle";
        break;
      default:
        break;
    }
  }

  public void SetExp(float exp) {
    this.ExpLabel.text = "EXP: " + exp.ToString("0.00");
  }

  public void SetSpeed(float speed) {
    this.ScrollDownLabel.text = "Speed: " + speed.ToString("0.00");
  }

  public void SetTestSpeedScale(float speedScale) {
    this.SpeedScaleLabel.text = "Scale: " + speedScale.ToString("0.00");
  }

  public void SetTestFPS(float FPS) {
    this.FPSLabel.text = "FPS: " + FPS.ToString(Constant.CHAlLENGE_FLOAT_FORMAT) + " t/s";
  }

  /// <summary>
  /// The small and big score effects differ only in bump scale. SetTopScore sets the same text with
  /// no bump.
  /// </summary>
  public void EffectUserSmallScore(int score) {
    this.TopLabel.text = score.ToString();
    this.Bump(Constant.TOP_LABEL_SMALL_BUMP_SCALE);
  }

  public void EffectEndlessTile() {
    this.TopLabel.text = Singleton<NLANG>.Instance.GetString("Endless Tiles");
    this.Bump(Constant.TOP_LABEL_BIG_BUMP_SCALE);
  }

  public void EffectBonusTime() {
    this.TopLabel.text = Singleton<NLANG>.Instance.GetString("Bonus Time");
    this.Bump(Constant.TOP_LABEL_BIG_BUMP_SCALE);
  }

  public void EffectUserBigScore(int score) {
    this.TopLabel.text = score.ToString();
    this.Bump(Constant.TOP_LABEL_BIG_BUMP_SCALE);
  }

  public void SetTopScore(int score) {
    this.TopLabel.text = score.ToString();
  }

  public void SetTopFPS(float FPS) {
    this.TopLabel.text = FPS.ToString("0.000");
  }

  private void Bump(float scale) {
    // Kills any running bump, completing it, then the scale tweens it made on the transform, and
    // resets scale so bumps never stack.
    DOTween.Kill(TopLabel, true);
    TopLabel.transform.DOKill();
    TopLabel.transform.localScale = new Vector3(1, 1, 1);

    // The first callback starts a grow to scale over the base time, and the interval waits that
    // same time. The second callback then shrinks the label back to 1 over another base time, so
    // one bump lasts about two base times, with the shrink running after the sequence ends.
    float scoreEffectBaseSpeed = Constant.TOP_LABEL_BASE_SPEED;
    Sequence scoreEffectSeq = DOTween.Sequence().SetId(TopLabel);
    scoreEffectSeq.AppendCallback(() => {
      TopLabel.transform.DOScale(scale, scoreEffectBaseSpeed);
    });
    scoreEffectSeq.AppendInterval(scoreEffectBaseSpeed);
    scoreEffectSeq.AppendCallback(() => {
      TopLabel.transform.DOScale(1, scoreEffectBaseSpeed);
    });
  }

  public void GenerateGiftEffect(GiftType giftType, int value, Vector2 screenPos) {
    Vector2 localPos;
    // Converts the screen point into this overlay's local space through the game camera, so the
    // icon appears where the gift was collected.
    RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), screenPos, Playfield.GameCamera, out localPos);

    GiftEffect g = Instantiate(GiftEffectModel);
    g.transform.SetParent(this.transform, false);
    // Position and sprite are set right after Instantiate, before the new icon's Start begins its
    // rise from that point.
    g.transform.localPosition = localPos;
    g.SetupWithGiftType(giftType);

    TheGiftEffectValue.Bump(giftType, value);
  }
}
