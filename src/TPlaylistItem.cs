/*
 * Row of the infinite song list. The scroll view reuses items and calls Reload with a row index,
 * and the item copies that SongTable row's name and ID. Its three button handlers pass the ID to
 * the TPlaylistMenu singleton and do nothing if no menu exists.
 */
using System.Linq;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TPlaylistItem : InfinityBaseItem
{
	public Text SongName;
	public string SongID = string.Empty;
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public override void Reload(InfinityScrollView _infinity, int _index)
	{
		// An out-of-range index returns early and leaves the item's previous name and SongID.
		if (_index < 0 || _index >= Singleton<LCDataManager>.Instance.SongTable.RowList.Count)
			return;

		var row = Singleton<LCDataManager>.Instance.SongTable.RowList.ElementAt(_index);

		SongName.text = row.SongName;
		SongID = row.SongID;
	}

	public void OnTestClick()
	{
		if (SingletonMono<TPlaylistMenu>.Instance)
			SingletonMono<TPlaylistMenu>.Instance.OnUserTestSong(SongID);
	}

	public void OnPlayClick()
	{
		if (SingletonMono<TPlaylistMenu>.Instance)
			SingletonMono<TPlaylistMenu>.Instance.OnUserPlaySong(SongID);
	}

	public void OnListenClick()
	{
		if (SingletonMono<TPlaylistMenu>.Instance)
			SingletonMono<TPlaylistMenu>.Instance.OnUserListenSong(SongID);
	}
}
