/*
 * Keeps the game UI's top bar in step with user data: level with an experience bar, life, music,
 * diamonds and a life rewind countdown. Start registers this object with the UserDataManager
 * singleton, and OnDestroy unregisters it. The manager then calls OnUserDataChanged, whose
 * first-add event fills every field; later events refresh only the affected label. Spending life
 * or diamonds, gaining diamonds and a life rewind also spawn a faded copy of the icon, which
 * DOTween drops or enlarges and then destroys.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameUITopTab : SingletonMono<GameUITopTab>, UserDataDelegate
{
	public Image LifeIcon;
	public Image DiamondIcon;
	public Text UserLevel;
	public Text UserLife;
	public Text UserMusic;
	public Text UserDiamond;
	public Text UserTimeRewind;
	public Image ExpBarContainer;
	public Image ExpBarCoreImage;
	float MaxExpBarLength;
	float MinExpBarLength;

	/// <summary>
	/// Shared animation settings: drops move 150 units down over 1 second, bumps scale to 1.5 over
	/// half that time, and every clone starts at half alpha.
	/// </summary>
	static float ICON_ANIM_DROP_DISTANCE = 150f;
	static float ICON_ANIM_BUMP_SCALE = 1.5f;
	static float ICON_ANIM_TIME = 1f;
	static float ICON_ANIM_START_ALPHA = 0.5f;

	void Awake()
	{
		// The full bar width is the container width less 2. The minimum is the core image's
		// authored width, read before any resize, so later updates cannot shrink the bar below it.
		MaxExpBarLength = ExpBarContainer.GetComponent<RectTransform>().rect.size.x - 2f;
		MinExpBarLength = ExpBarCoreImage.GetComponent<RectTransform>().rect.size.x;
	}

	void Start ()
	{
		Singleton<UserDataManager>.Instance.AddDelegate(this);
	}

	void OnDestroy()
	{
		// Guarded so teardown skips RemoveDelegate when the manager instance tests false.
		if(Singleton<UserDataManager>.Instance)
		{
			Singleton<UserDataManager>.Instance.RemoveDelegate(this);
		}
	}

	void Update ()
	{
	}

	void SetupExpBar(float percent)
	{
		// Only the width changes. With a maximum of 200 and a minimum of 10, percent 0.25 gives
		// 50, percent 0.02 gives 4 (raised to 10), and 1.3 is clamped to 200.
		percent = Mathf.Clamp(percent, 0, 1);

		ExpBarCoreImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Max(MinExpBarLength, MaxExpBarLength * percent),
																			   ExpBarCoreImage.GetComponent<RectTransform>().sizeDelta.y);
	}

	void UpdateUserLevel()
	{
		UserLevel.text = Singleton<UserDataManager>.Instance.User.Level.ToString();
		// Fraction of the current level's threshold: level 1 needs 128, so 64 Exp fills half the
		// bar.
		SetupExpBar((float)Singleton<UserDataManager>.Instance.User.Exp / (float)GMath.EXPToLevelUp(Singleton<UserDataManager>.Instance.User.Level));
	}

	string TimeStringFromSecond(int seconds)
	{
		// 125 seconds gives "02:05"; minute values of 100 or more print all their digits.
		int min = seconds / 60;
		int second = seconds - min * 60;

		return min.ToString("00") + ":" + second.ToString("00");
	}

	void UpdateUserLife()
	{
		UserLife.text = Singleton<UserDataManager>.Instance.User.Life.ToString();
		// The countdown label is hidden once life reaches the free maximum and shown whenever life
		// is below it.
		if(Singleton<UserDataManager>.Instance.User.Life >= Constant.USER_MAX_FREE_LIFE)
		{
			UserTimeRewind.gameObject.SetActive(false);
		}
		else
		{
			UserTimeRewind.gameObject.SetActive(true);
		}
	}

	void UpdateUserDiamond()
	{
		UserDiamond.text = Singleton<UserDataManager>.Instance.User.Diamond.ToString();
	}

	void UpdateUserMusic()
	{
		UserMusic.text = Singleton<UserDataManager>.Instance.User.Music.ToString();
	}

	void UpdateUserRewindTime()
	{
		UserTimeRewind.text = TimeStringFromSecond(Singleton<UserDataManager>.Instance.SecondRetainToRewindLife);
	}

	public void OnUserDataChanged(UserDataEvent uEvent, System.Object value)
	{
		switch(uEvent)
		{
			// Sent when this object is first added as a delegate, so every label and the bar start
			// from current data.
			case UserDataEvent.USER_DELEGATE_FIRST_ADD:
			{
				UpdateUserLevel();
				UpdateUserLife();
				UpdateUserMusic();
				UpdateUserDiamond();
				UpdateUserRewindTime();
			}
			break;

			case UserDataEvent.USER_EXP_CHANGED:
			{
				UpdateUserLevel();
			}
			break;

			case UserDataEvent.USER_LEVEL_CHANGED:
			{
				UpdateUserLevel();
			}
			break;

			case UserDataEvent.USER_DIAMOND_CHANGED:
			{
				UpdateUserDiamond();
				// The value must be a boxed int. A positive amount plays the bump, while spending
				// is animated through USER_USE_DIAMOND.
				if((int)value > 0) DoBumpDiamondAnim();
			}
			break;

			case UserDataEvent.USER_MUSIC_CHANGED:
			{
				UpdateUserMusic();
			}
			break;

			case UserDataEvent.USER_LIFE_CHANGED:
			{
				UpdateUserLife();
			}
			break;

			case UserDataEvent.USER_TIME_REWIND_LIFE_CHANGED:
			{
				UpdateUserRewindTime();
			}
			break;

			case UserDataEvent.USER_USE_LIFE:
			{
				DoDropLifeAnim();
			}
			break;

			case UserDataEvent.USER_USE_DIAMOND:
			{
				DoDropDiamondAnim();
			}
			break;

			case UserDataEvent.USER_REWIND_LIFE:
			{
				DoBumpLifeAnim();
			}
			break;
		}
	}

	void DoDropLifeAnim()
	{
		// The clone is parented with false so its copied local layout values stay as they are. It
		// then sits over the real icon at half alpha, and the real icon never moves.
		GameObject cloneLife = Instantiate(LifeIcon.gameObject);
		cloneLife.name = "Clone Life Icon";
		cloneLife.transform.SetParent(LifeIcon.transform.parent, false);
		cloneLife.transform.localPosition = LifeIcon.transform.localPosition;
		cloneLife.GetComponent<Image>().color = new Color(1, 1, 1, ICON_ANIM_START_ALPHA);

		Sequence seq = DOTween.Sequence();
            // Slides the clone 150 units down its anchored position over 1 second; the appended
            // callback then destroys it.
            seq.Append(cloneLife.GetComponent<RectTransform>()
                .DOAnchorPos(cloneLife.GetComponent<RectTransform>().anchoredPosition + Vector2.down * ICON_ANIM_DROP_DISTANCE, ICON_ANIM_TIME));
		seq.AppendCallback(()=>{
			Destroy(cloneLife.gameObject);
		});
	}

	void DoDropDiamondAnim()
	{
		GameObject cloneDiamond = Instantiate(DiamondIcon.gameObject);
		cloneDiamond.name = "Clone Diamond Icon";
		cloneDiamond.transform.SetParent(DiamondIcon.transform.parent, false);
		cloneDiamond.transform.localPosition = DiamondIcon.transform.localPosition;
		cloneDiamond.GetComponent<Image>().color = new Color(1, 1, 1, ICON_ANIM_START_ALPHA);

		Sequence seq = DOTween.Sequence();
        seq.Append(cloneDiamond.GetComponent<RectTransform>()
            .DOAnchorPos(cloneDiamond.GetComponent<RectTransform>().anchoredPosition + Vector2.down * ICON_ANIM_DROP_DISTANCE, ICON_ANIM_TIME));
		seq.AppendCallback(()=>{
			Destroy(cloneDiamond.gameObject);
		});
	}

	void DoBumpLifeAnim()
	{
		GameObject cloneLife = Instantiate(LifeIcon.gameObject);
		cloneLife.name = "Clone Life Icon";
		cloneLife.transform.SetParent(LifeIcon.transform.parent, false);
		cloneLife.transform.localPosition = LifeIcon.transform.localPosition;
		cloneLife.GetComponent<Image>().color = new Color(1, 1, 1, ICON_ANIM_START_ALPHA);

		Sequence seq = DOTween.Sequence();
		// Grows the clone to 1.5 times its scale over 0.5 seconds and then destroys it, giving a
		// pulse over the static icon.
		seq.Append(cloneLife.GetComponent<RectTransform>().DOScale(ICON_ANIM_BUMP_SCALE, ICON_ANIM_TIME / 2f));
		seq.AppendCallback(()=>{
			Destroy(cloneLife.gameObject);
		});
	}

	void DoBumpDiamondAnim()
	{
		GameObject cloneDiamond = Instantiate(DiamondIcon.gameObject);
		cloneDiamond.name = "Clone Diamond Icon";
		cloneDiamond.transform.SetParent(DiamondIcon.transform.parent, false);
		cloneDiamond.transform.localPosition = DiamondIcon.transform.localPosition;
		cloneDiamond.GetComponent<Image>().color = new Color(1, 1, 1, ICON_ANIM_START_ALPHA);

		Sequence seq = DOTween.Sequence();
		seq.Append(cloneDiamond.GetComponent<RectTransform>().DOScale(ICON_ANIM_BUMP_SCALE, ICON_ANIM_TIME / 2f));
		seq.AppendCallback(()=>{
			Destroy(cloneDiamond.gameObject);
		});
	}
}
