/*
 * Fills the challenge-mode start panel with the song name, the player's best and the world record
 * for the chosen difficulty.
 */
using UnityEngine;

public class StartSpaceChallengeMode : MonoBehaviour
{
	public NMultiLanguageUIText Music;
	public NMultiLanguageUIText WorldBest;
	public NMultiLanguageUIText YourBest;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetupWithSongIDInChallengeMode(string songID, GameMode mode)
	{
		SongTable.Row song = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);

		// A song ID not found in SongTable hides only the music line; the best scores are still
		// filled by mode.
		if (song == null)
		{
			Music.gameObject.SetActive(false);
		}
		else
		{
			Music.gameObject.SetActive(true);
			Music.SetMultiLanguageKeyAndValues("Music: {0}", song.SongName);
		}

		// Both lines are shown first, so a panel hidden by an earlier unknown mode becomes visible
		// again.
		YourBest.gameObject.SetActive(true);
		WorldBest.gameObject.SetActive(true);
		if (mode == GameMode.BeginnerMode)
		{
			// Each branch reads the matching personal best from the user data and the world record
			// from UserDataManager, both formatted with CHAlLENGE_FLOAT_FORMAT.
			YourBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Your Best", Singleton<UserDataManager>.Instance.User.BestBeginnerChallenge.ToString(Constant.CHAlLENGE_FLOAT_FORMAT));
			WorldBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("World's Best", Singleton<UserDataManager>.Instance.BeginnerWorldRecord().ToString(Constant.CHAlLENGE_FLOAT_FORMAT));
		}
		else if (mode == GameMode.SkilledMode)
		{
			YourBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Your Best", Singleton<UserDataManager>.Instance.User.BestSkilledChallenge.ToString(Constant.CHAlLENGE_FLOAT_FORMAT));
			WorldBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("World's Best", Singleton<UserDataManager>.Instance.SkilledWorldRecord().ToString(Constant.CHAlLENGE_FLOAT_FORMAT));
		}
		else if (mode == GameMode.MasterMode)
		{
			YourBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Your Best", Singleton<UserDataManager>.Instance.User.BestMasterChallenge.ToString(Constant.CHAlLENGE_FLOAT_FORMAT));
			WorldBest.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("World's Best", Singleton<UserDataManager>.Instance.MasterWorldRecord().ToString(Constant.CHAlLENGE_FLOAT_FORMAT));
		}
		else
		{
			// Any other mode hides both result lines and logs a warning, while the music line is
			// still set.
			YourBest.gameObject.SetActive(false);
			WorldBest.gameObject.SetActive(false);
			Debug.LogWarning("Wrong logic, return");
		}

	}
}
