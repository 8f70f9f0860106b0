/*
 * A singleton that builds the song and album tables in Awake from the text assets Data/song and
 * Data/album, so other scripts should read them only after Awake has run. FindInvalidSong walks
 * the song rows and logs every row whose file fails to parse or fails its validation check.
 */
using UnityEngine;
using UnityEngine.UI;

public class LCDataManager : Singleton<LCDataManager>
{
	public SongTable SongTable;
	public AlbumTable AlbumTable;
	
	void Awake() {
		LoadLocalData();
	}

	void Start() {
	}

	void Update() {
	}

	void LoadLocalData() {
		LoadSongTable();
		LoadAlbumTable();
	}

	void LoadAlbumTable () {
		AlbumTable = new AlbumTable();
		AlbumTable.Load(Resources.Load<TextAsset>("Data/album"));
	}

	void LoadSongTable() {
		SongTable = new SongTable();
		SongTable.Load(Resources.Load<TextAsset>("Data/song"));
	}

	public void FindInvalidSong() {
		if (SongTable == null) {
			Debug.Log("Songtable is null, return");
			return;
		}

		Debug.Log("Find invalid song due to data:");
		foreach (var row in SongTable.RowList)
		{
			var song = Singleton<MusicRSManager>.Instance.ParsedSongByFileName(row.SongFile);
			// A null parse result and a failed check are logged the same way, by song name.
			if (song == null || !song.CheckValidate()) {
				Debug.Log("Song failed due to data: " + row.SongName);
			}
		}
	}

	public void Init() {

	}
}
