using DG.Tweening;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Đọc dữ liệu bài nhạc từ Resources "Sheets":
///     - Các score trong 1 bar được tách cách nhau bằng dấu ","
///     - Các bar trong 1 dòng được tách cách nhau bởi dấu ";"
///     - Nốt poly được ghi trong dấu "[...]"
/// </summary>
public class MusicRSManager : Singleton<MusicRSManager>
{
    #region Parsed from RS data, get data Song
    public Song ParsedSongByFileName(string fileName)
    {
        // Accepts names with or without the extension; Resources paths are given without it.
        fileName = fileName.Replace(".json", string.Empty);

        // Missing asset gives null, which the parser is then handed.
        TextAsset asset =  Resources.Load<TextAsset> ("Sheets/" + fileName);
        return ParsedSongByTextAsset(asset);
    }

    public Song ParsedSongByTextAsset(TextAsset songData)
    {
        return SongParser.ParseSong(songData);
    }
    #endregion

    void Awake()
    {
        gameObject.name = "Song Manager";

        // Runs the parser's one-time setup only once per run, guarded by its flag.
        if (!SongParser.ENCRYPTED)
        {
            SongParser.ENCRYPT();
        }
    }

    //Tìm những bài hát không có trong bảng dữ liệu, quick for debug
    public void FindDataLostSong()
    {
        Debug.Log("Finding lost song:");
        string songLoss = string.Empty;

        TextAsset[] allPlayDatas = Resources.LoadAll<TextAsset>("Sheets");
        foreach(var songAsset in allPlayDatas)
        {
            if (LCDataManager.Instance.SongTable.RowList.Find(x=>x.SongName == songAsset.name) == null)
            {
                Debug.Log("HEHE: " + songAsset.name);
                songLoss = songLoss + songAsset.name + "\n";
            }
        }
        Debug.Log("-----------------------\n" + songLoss);
    }

    //Tìm những bài có lỗi, quick for debug
    public void FindInvalidSong()
    {
        Debug.Log("Finding invalid song:");
        TextAsset[] allPlayDatas = Resources.LoadAll<TextAsset>("Sheets");

        foreach (var songAsset in allPlayDatas)
        {
            // A sheet that fails to parse gives null here and is reported like an invalid one.
            var song = ParsedSongByTextAsset(songAsset);
            if (song == null || !song.CheckValidate())
            {
                Debug.Log("Song failed: " + songAsset.name);
            }
        }
        Debug.Log("-----------------------");
    }

    public void Init(){ }

}
