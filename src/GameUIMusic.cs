/*
 * Drives a song list with three tabs. The level tab shows songs with LevelToUnlock above 0, sorted
 * by that level. The selection tab shows level-0 songs, with ones the user has a record for first
 * and each group sorted by name. The favourites tab shows songs in the user's FavouriteSongIDs.
 * Each tab handler rebuilds targetSongs, exposes it through TargetSongs and calls
 * UpdateScrollView, which resizes the InfinityScrollView and restores that tab's saved scroll
 * position. The tab index and scroll positions are static, so they carry over to later instances
 * of the screen. The object registers as a UserDataDelegate in Start and unregisters in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using OneP.InfinityScrollView;
using UnityEngine.UI;

public class GameUIMusic : SingletonMono<GameUIMusic>, UserDataDelegate
{
    /// <summary>
    /// Static, so Refresh and later screens reopen the last tab. OnTabClick stores the raw index
    /// after its handler runs, so an index such as 5 shows the level tab while this field becomes
    /// 5.
    /// </summary>
    public static int LastSessionIndex = 0;
    /// <summary>
    /// Saved normalized vertical position for each tab; 1.0 is the top.
    /// </summary>
    static float ScrollRectLevelLastSessions = 1.0f;
    static float ScrollRectSelectionLastSessions = 1.0f;
    static float ScrollRectFavorLastSessions = 1.0f;

    public InfinityScrollView ScrollView;
    UnityEngine.UI.ScrollRect ScrollRect;

    /// <summary>
    /// Null until a tab handler runs; UpdateScrollView and TargetSongs rely on one having run.
    /// </summary>
    List<SongTable.Row> targetSongs;

    void Awake()
    {
        ScrollRect = ScrollView.GetComponent<UnityEngine.UI.ScrollRect>();   
    }

    // Use this for initialization
    void Start()
    {        
        Singleton<UserDataManager>.Instance.AddDelegate(this);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        // Skips unregistering when the manager instance evaluates false.
        if (Singleton<UserDataManager>.Instance)
        {
            Singleton<UserDataManager>.Instance.RemoveDelegate(this);
        }
    }

    public void Refresh()
    {
        OnTabClick(LastSessionIndex);
    }

    public void OnTabClick(int index)
    {
        switch (index)
        {
            case 0:
                {
                    OnTabLevelClick();
                    break;
                }
            case 1:
                {
                    OnTabSelectionClick();
                    break;
                }
            case 2:
                {
                    OnTabFavorClick();
                    break;
                }
            default:
                {
                    OnTabLevelClick();
                    break;
                }
        }
        LastSessionIndex = index;
    }

    public List<SongTable.Row> TargetSongs
    {
        get
        {
            return targetSongs;
        }
    }

    void UpdateScrollView()
    {
        // Example: with itemGenerate 10 and 4 songs, Setup(10) runs and then Setup(4); with 25
        // songs only Setup(25) runs.
        if (targetSongs.Count <= ScrollView.itemGenerate)
        {
            ScrollView.Setup(ScrollView.itemGenerate);
        }
        ScrollView.Setup(targetSongs.Count);

        // Restores the saved position for the active tab before InternalReload; an index outside 0
        // to 2 starts at the top.
        if (LastSessionIndex == 0)
        {
            ScrollRect.verticalNormalizedPosition = ScrollRectLevelLastSessions;
        }
        else if (LastSessionIndex == 1)
        {
            ScrollRect.verticalNormalizedPosition = ScrollRectSelectionLastSessions;
        }
        else if (LastSessionIndex == 2)
        {
            ScrollRect.verticalNormalizedPosition = ScrollRectFavorLastSessions;
        }
        else
        {
            ScrollRect.verticalNormalizedPosition = 1.0f;
        }
        ScrollView.InternalReload();
    }

    void OnTabLevelClick()
    {
        Debug.Log("Load level musics");
        LastSessionIndex = 0;
        targetSongs = Singleton<LCDataManager>.Instance.SongTable.RowList.FindAll(x => x.LevelToUnlock > 0);
        // List.Sort is unstable, so songs that unlock at the same level may appear in any order
        // relative to each other.
        targetSongs.Sort((x, y) => x.LevelToUnlock.CompareTo(y.LevelToUnlock));
        UpdateScrollView();
    }

    void OnTabSelectionClick()
    {
        Debug.Log("Load selection musics");
        LastSessionIndex = 1;
        var selectionSongs = Singleton<LCDataManager>.Instance.SongTable.RowList.FindAll(x => x.LevelToUnlock == 0);

        List<SongTable.Row> hasRecordSongs = new List<SongTable.Row>();
        List<SongTable.Row> noRecordSongs = new List<SongTable.Row>();
        User u = Singleton<UserDataManager>.Instance.User;
        foreach (var s in selectionSongs)
        {                    
            // Linear search of the user's records for each song, so cost grows with songs times
            // records.
            if (u.SongRecords.Find(x => x.SongID == s.SongID) != null)
            {
                hasRecordSongs.Add(s);
            }
            else
            {
                noRecordSongs.Add(s);
            }
        }

        // The two groups are sorted separately and concatenated, keeping every played song above
        // every unplayed one.
        hasRecordSongs.Sort((x, y) => x.SongName.CompareTo(y.SongName));
        noRecordSongs.Sort((x, y) => x.SongName.CompareTo(y.SongName));

        targetSongs = new List<SongTable.Row>();
        targetSongs.AddRange(hasRecordSongs);
        targetSongs.AddRange(noRecordSongs);

        UpdateScrollView();
    }

    void OnTabFavorClick()
    {
        Debug.Log("Load favor musics");
        LastSessionIndex = 2;
        User currentUser = Singleton<UserDataManager>.Instance.User;
        // Results follow the song table's order, not the order of the favourites list.
        targetSongs = Singleton<LCDataManager>.Instance.SongTable.RowList.FindAll(x => currentUser.FavouriteSongIDs.Contains(x.SongID));
        UpdateScrollView();
    }

    /// <summary>
    /// Stores the current position in the active tab's slot. With an index outside 0 to 2 nothing
    /// is recorded.
    /// </summary>
    public void ScrollViewValueChanged()
    {
        if (LastSessionIndex == 0)
        {
            ScrollRectLevelLastSessions = ScrollRect.verticalNormalizedPosition;
        }
        else if (LastSessionIndex == 1)
        {
            ScrollRectSelectionLastSessions = ScrollRect.verticalNormalizedPosition;
        }
        else if (LastSessionIndex == 2)
        {
            ScrollRectFavorLastSessions = ScrollRect.verticalNormalizedPosition;
        }
    }

    #region UserDataDelegate

    /// <summary>
    /// Empty, so user data changes do not rebuild the list; only OnTabClick or Refresh does.
    /// </summary>
    public void OnUserDataChanged(UserDataEvent uEvent, object value)
    {
   
    }

    #endregion
}
