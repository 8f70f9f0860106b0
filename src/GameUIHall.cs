/*
 * Drives the challenge hall screen. SetupUI fills in life costs, world and personal records, and
 * level-gated buttons and medals for three challenges and online battle. It also seeds random
 * player counts. Update nudges those counts once per second. The click handlers check the user's
 * lives or diamonds and then either start a challenge through the play-scene fade or open a shop
 * panel on GameUI.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

public class GameUIHall : MonoBehaviour
{


	public Text BeginnerUser;
	public Text SkilledUser;
	public Text MasterUser;

	public Text BeginnerWorldText;
	public Text BeginnerYourText;

	public Text SkilledWorldText;
	public Text SkilledYourText;

	public Text MasterWorldText;
	public Text MasterYourText;

	public Text BeginnerCost;
	public Text SkilledCost;
	public Text MasterCost;

	public Button BeginnerAction;
	public Text BeginnerWarning;

	public Button SkillerAction;
	public Text SkillerWarning;

	public Button MasterAction;
	public Text MasterWarning;

	public Image BeginnerMedal;
	public Image SkilledMedal;
	public Image MasteredMedal;
	public Image BattleMedal;

	public Sprite BeginnerNullSprite;
	public Sprite SkilledNullSprite;
	public Sprite MasteredNullSprite;
	public Sprite BattleNullSprite;

	public Sprite BeginnerAvailSprite;
	public Sprite SkilledAvailSprite;
	public Sprite MasteredAvailSprite;
	public Sprite BattleAvailSprite;

	public NMultiLanguageUIText OLTips;
	public Button OLButton;
	public Text OLWanring;

	/// <summary>
	/// Player counts shown on the three labels, drawn at random in SetupUI and changed by
	/// CheatData. They reach the screen only through UpdateUserNum.
	/// </summary>
	private int _BeginnerUser;
	private int _SkilledUser;
	private int _MasterUser;

	/// <summary>
	/// Seconds accumulated since the last count update.
	/// </summary>
	private float _time;

	// Use this for initialization
	void Start ()
	{
		SetupUI();
	}

	void SetupUI()
	{
        // The tip text gets two values: the diamond cost of one battle and that cost times
        // ONLINE_MAX_USERS. A cost of 5 with 4 users gives "5" and "20".
        OLTips.SetMultiLanguageValues(new string[] { Constant.DIAMOND_COST_PER_ONLINE_BATTLE.ToString(), (Constant.DIAMOND_COST_PER_ONLINE_BATTLE * Constant.ONLINE_MAX_USERS).ToString() });

		// The integer Random.Range excludes its upper bound, so the beginner count starts between
		// 2000 and 2499.
		_BeginnerUser = UnityEngine.Random.Range(2000, 2500);
		_SkilledUser = UnityEngine.Random.Range(1000, 1800);
		_MasterUser = UnityEngine.Random.Range(200, 600);

        BeginnerCost.text = "x " + Constant.LIFE_COST_PER_BEGINNER_CHALLENGE.ToString();
        SkilledCost.text = "x " + Constant.LIFE_COST_PER_SKILLED_CHALLENGE.ToString();
        MasterCost.text = "x " + Constant.LIFE_COST_PER_MASTER_CHALLENGE.ToString();

		// World records and the user's best results are all formatted with the same
		// CHAlLENGE_FLOAT_FORMAT before being passed to the localized texts.
		BeginnerWorldText.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[] { Singleton<UserDataManager>.Instance.BeginnerWorldRecord().ToString(Constant.CHAlLENGE_FLOAT_FORMAT) });
		SkilledWorldText.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[] { Singleton<UserDataManager>.Instance.SkilledWorldRecord().ToString(Constant.CHAlLENGE_FLOAT_FORMAT) });
		MasterWorldText.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[] { Singleton<UserDataManager>.Instance.MasterWorldRecord().ToString(Constant.CHAlLENGE_FLOAT_FORMAT) });

		BeginnerYourText.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[] { Singleton<UserDataManager>.Instance.User.BestBeginnerChallenge.ToString(Constant.CHAlLENGE_FLOAT_FORMAT) });
		SkilledYourText.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[] { Singleton<UserDataManager>.Instance.User.BestSkilledChallenge.ToString(Constant.CHAlLENGE_FLOAT_FORMAT) });
		MasterYourText.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[] { Singleton<UserDataManager>.Instance.User.BestMasterChallenge.ToString(Constant.CHAlLENGE_FLOAT_FORMAT) });

		// Each of the four gates follows one pattern. Reaching the required level (>=, so the
		// exact level counts) shows the button and the available medal. Otherwise the button is
		// hidden, the warning is shown with the required level filled in, and the null medal is
		// used.
		if(Singleton<UserDataManager>.Instance.User.Level >= Constant.LEVEL_REQUIRE_OLBATTLE)
		{
			OLButton.gameObject.SetActive(true);
			OLWanring.gameObject.SetActive(false);

			BattleMedal.sprite = BattleAvailSprite;
		}
		else
		{	
			OLButton.gameObject.SetActive(false);
			OLWanring.gameObject.SetActive(true);

			OLWanring.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[]{Constant.LEVEL_REQUIRE_OLBATTLE.ToString()});

            BattleMedal.sprite = BattleNullSprite;
		}

		if(Singleton<UserDataManager>.Instance.User.Level >= Constant.LEVEL_REQUIRE_BEGINNER_CHALLENGE)
		{
			BeginnerAction.gameObject.SetActive(true);
			BeginnerWarning.gameObject.SetActive(false);

			BeginnerMedal.sprite = BeginnerAvailSprite;
		}
		else
		{	
			BeginnerAction.gameObject.SetActive(false);
			BeginnerWarning.gameObject.SetActive(true);

			BeginnerWarning.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[]{Constant.LEVEL_REQUIRE_BEGINNER_CHALLENGE.ToString()});

            BeginnerMedal.sprite = BeginnerNullSprite;
		}

		if(Singleton<UserDataManager>.Instance.User.Level >= Constant.LEVEL_REQUIRE_SKILLED_CHALLENGE)
		{
			SkillerAction.gameObject.SetActive(true);
			SkillerWarning.gameObject.SetActive(false);

			SkilledMedal.sprite = SkilledAvailSprite;
		}
		else
		{	
			SkillerAction.gameObject.SetActive(false);
			SkillerWarning.gameObject.SetActive(true);

			SkillerWarning.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[]{Constant.LEVEL_REQUIRE_SKILLED_CHALLENGE.ToString()});

            SkilledMedal.sprite = SkilledNullSprite;
		}



		if(Singleton<UserDataManager>.Instance.User.Level >= Constant.LEVEL_REQUIRE_MASTERED_CHALLENGE)
		{
			MasterAction.gameObject.SetActive(true);
			MasterWarning.gameObject.SetActive(false);

			MasteredMedal.sprite = MasteredAvailSprite;
		}
		else
		{	
			MasterAction.gameObject.SetActive(false);
			MasterWarning.gameObject.SetActive(true);

			MasterWarning.GetComponent<NMultiLanguageUIText>().SetMultiLanguageValues(new string[]{Constant.LEVEL_REQUIRE_MASTERED_CHALLENGE.ToString()});

            MasteredMedal.sprite = MasteredNullSprite;
		}

		// Writes the starting counts right away so the labels are filled before the first
		// one-second tick.
		UpdateUserNum();
	}
		

	void UpdateUserNum()
	{
		BeginnerUser.text = _BeginnerUser.ToString();
		SkilledUser.text = _SkilledUser.ToString();
		MasterUser.text = _MasterUser.ToString();
	}

	// Update is called once per frame
	void Update ()
	{
		_time += Time.deltaTime;
		if(_time > 1.0f)
        {
			// Subtracting 1 rather than resetting keeps the leftover fraction: 1.03 leaves 0.03.
			// At most one update runs per frame, so after a 2.5 s frame the second update follows
			// on the next frame.
			_time -= 1.0f;

			CheatData();
		}
	}

	void CheatData()
	{
		// Each count moves by -80 to 79 (beginner), -40 to 39 (skilled) or -10 to 9 (master) per
		// tick, and is clamped so it never goes below zero.
		_BeginnerUser =Mathf.Clamp(_BeginnerUser + UnityEngine.Random.Range(-80, 80), 0, Int32.MaxValue);
		_SkilledUser =Mathf.Clamp(_SkilledUser + UnityEngine.Random.Range(-40, 40), 0, Int32.MaxValue);
		_MasterUser = Mathf.Clamp(_MasterUser + UnityEngine.Random.Range(-10, 10), 0, Int32.MaxValue);

		UpdateUserNum();
	}

	public void OnBeginnerClick()
	{
		// Lives are spent and the sound played before the scene fade starts. The challenge song is
		// found by its fixed song name, not by an ID.
		if(Singleton<UserDataManager>.Instance.User.Life >= Constant.LIFE_COST_PER_BEGINNER_CHALLENGE)
		{
			Singleton<UserDataManager>.Instance.UserUseLife(Constant.LIFE_COST_PER_BEGINNER_CHALLENGE);
		    Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();

			Playfield.SONGID = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongName == "Beginner Challenge").SongID;
			Playfield.GAMEMODE = GameMode.BeginnerMode;

			NFader.DoFade_PlayScene_ChallengeMode();
		}
		else
		{
			// The Unity object check is false when GameUI has no instance, in which case nothing
			// is shown.
			if(SingletonMono<GameUI>.Instance)
				SingletonMono<GameUI>.Instance.ShowLifeShop(true);
		}
	}
		
	public void OnSkilledClick()
	{
		if(Singleton<UserDataManager>.Instance.User.Life >= Constant.LIFE_COST_PER_SKILLED_CHALLENGE)
		{
			Singleton<UserDataManager>.Instance.UserUseLife(Constant.LIFE_COST_PER_SKILLED_CHALLENGE);
		    Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();

			Playfield.SONGID = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongName == "Skilled Challenge").SongID;
			Playfield.GAMEMODE = GameMode.SkilledMode;

			NFader.DoFade_PlayScene_ChallengeMode();
		}
		else
		{
			if(SingletonMono<GameUI>.Instance)
				SingletonMono<GameUI>.Instance.ShowLifeShop(true);
		}
	}
		
	public void OnMasterClick()
	{
		if(Singleton<UserDataManager>.Instance.User.Life >= Constant.LIFE_COST_PER_MASTER_CHALLENGE)
		{
			Singleton<UserDataManager>.Instance.UserUseLife(Constant.LIFE_COST_PER_MASTER_CHALLENGE);
		    Singleton<SoundManager>.Instance.PlaySoundName_Other_Life();

			Playfield.SONGID = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongName == "Master Challenge").SongID;
			Playfield.GAMEMODE = GameMode.MasterMode;

			NFader.DoFade_PlayScene_ChallengeMode();
		}
		else
		{
			if(SingletonMono<GameUI>.Instance)
				SingletonMono<GameUI>.Instance.ShowLifeShop(true);
		}
	}

	/// <summary>
	/// This handler only compares the diamond balance with the battle cost; it deducts nothing
	/// itself.
	/// </summary>
	public void OnOLBattleClick()
	{
		if(Singleton<UserDataManager>.Instance.User.Diamond >= Constant.DIAMOND_COST_PER_ONLINE_BATTLE)
		{
				if(SingletonMono<GameUI>.Instance)
					SingletonMono<GameUI>.Instance.ShowOLBattleRoom(true);
		}
		else
		{
			if(SingletonMono<GameUI>.Instance)
				SingletonMono<GameUI>.Instance.ShowDiamondShop(true);
		}
	}

	public void OnLeaderboardClick()
	{
	}
}
