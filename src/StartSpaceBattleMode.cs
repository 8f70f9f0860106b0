/*
 * Fills the battle-mode start panel with the song name, the diamond bet and the award for the
 * given song ID.
 */
using UnityEngine;

public class StartSpaceBattleMode : MonoBehaviour {

    public NMultiLanguageUIText Music;
    public NMultiLanguageUIText Bet;
    public NMultiLanguageUIText Award;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetupWithSongIDInBattleMode(string songID)
    {
        SongTable.Row song = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);

        // An unknown song ID hides the music line, but the bet and award are still filled.
        if (song == null)
        {
            Music.gameObject.SetActive(false);
        }
        else
        {
            Music.gameObject.SetActive(true);
            Music.SetMultiLanguageKeyAndValues("Music: {0}", song.SongName);
        }

        Bet.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Bet", Constant.DIAMOND_COST_PER_ONLINE_BATTLE.ToString());
        // The award is the bet times ONLINE_MAX_USERS; for example, a bet of 10 with 4 users shows
        // 40.
        Award.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Award", (Constant.DIAMOND_COST_PER_ONLINE_BATTLE * Constant.ONLINE_MAX_USERS).ToString());
    }
}
