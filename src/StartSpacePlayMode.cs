/*
 * Fills the play-mode start panel with the song name and the player's best score for that song.
 */
using UnityEngine;

public class StartSpacePlayMode : MonoBehaviour {

    public RectTransform WonderBox;
	public NMultiLanguageUIText Music;
    public NMultiLanguageUIText BestScore;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetupWithSongIDInPlayMode(string songID)
    {
        // All three are reactivated first, because the unknown-song path below hides two of them.
        WonderBox.gameObject.SetActive(true);
        Music.gameObject.SetActive(true);
        BestScore.gameObject.SetActive(true);

        SongTable.Row song = Singleton<LCDataManager>.Instance.SongTable.RowList.Find(x => x.SongID == songID);

        if (song == null)
        {
            // For an unknown song, both lines are hidden and the method returns, leaving WonderBox
            // shown.
            Music.gameObject.SetActive(false);
            BestScore.gameObject.SetActive(false);
            return;
        }
        else
        {
            Music.SetMultiLanguageKeyAndValues("Music: {0}", song.SongName);
        }

        User.SongRecord record = Singleton<UserDataManager>.Instance.User.SongRecords.Find(x => x.SongID == songID);
        // A song with no saved record shows a best score of 0.
        if (record == null)
        {
            BestScore.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Best Score: {0}", "0");
        }
        else
        {
            BestScore.GetComponent<NMultiLanguageUIText>().SetMultiLanguageKeyAndValues("Best Score: {0}", record.BestScore.ToString());
        }
    }
}
