/*
 * Keeps the data behind a scrolling song or playlist list: a full list that is sorted, and a
 * filtered copy that is handed to an InfiniteListPopulator for display. Setting data, the search
 * text or the sort order re-sorts and/or re-filters, then re-initialises the populator with the
 * filtered list. The list holds either Songs or Playlists, depending on the last data set, and the
 * getters return null for the other kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders songs by title using string.CompareTo, which compares using the current culture.
/// </summary>
public class BySongTitleComparer : IComparer
{
    public int Compare(object x, object y)
    {
        Song xSong = x as Song;
        Song ySong = y as Song;

        return xSong.GetTitle().CompareTo(ySong.GetTitle());
    }
}

public class BySongArtistComparer : IComparer
{
    public int Compare(object x, object y)
    {
        Song xSong = x as Song;
        Song ySong = y as Song;

        // Songs by the same artist are ordered by title; otherwise they are ordered by artist.
        if (xSong.GetArtist().Equals(ySong.GetArtist()))
            return xSong.GetTitle().CompareTo(ySong.GetTitle());
        else
            return xSong.GetArtist().CompareTo(ySong.GetArtist());
    }
}

public class PlaylistNameComparer : IComparer
{
    public int Compare(object x, object y)
    {
        Playlist xPlaylist = x as Playlist;
        Playlist yPlaylist = y as Playlist;

        return xPlaylist.Name.CompareTo(yPlaylist.Name);
    }
}

public class SongListData
{
    private enum ListType
    {
        Song,
        Playlist
    }

    /// <summary>
    /// _dataList is the full, sorted list; _filteredList is the subset matching _searchFilter in
    /// the same order, or a copy of the full list when the filter is empty.
    /// </summary>
    private ArrayList _dataList = null;
    private ArrayList _filteredList = null;

    private string _searchFilter = string.Empty;
    private NewMusicPlayerUI.SongFilter _sortFilter = NewMusicPlayerUI.SongFilter.ByTitle;

    private InfiniteListPopulator _populator = null;
    private ListType _listType = ListType.Song;

    public SongListData(InfiniteListPopulator populator)
    {
        _populator = populator;
    }

    public void Show()
    {
        _populator.gameObject.SetActive(true);
    }

    public void Hide()
    {
        _populator.gameObject.SetActive(false);
    }

    public int NumItems()
    {
        return _dataList != null ? _dataList.Count : 0;
    }

    public int NumFilteredItems()
    {
        return _filteredList != null ? _filteredList.Count : 0;
    }

    /// <summary>
    /// Returns null for an out-of-range index or when the list holds playlists; filtered selects
    /// which list idx refers to.
    /// </summary>
    public Song GetSong(int idx, bool filtered = false)
    {
        if (_dataList != null && _listType == ListType.Song)
        {
            if (filtered)
            {
                return idx >= 0 && idx < NumFilteredItems() ? _filteredList[idx] as Song : null;
            }
            else
            {
                return idx >= 0 && idx < NumItems() ? _dataList[idx] as Song : null;
            }
        }
        return null;
    }

    /// <summary>
    /// Indexes only the unfiltered list.
    /// </summary>
    public Playlist GetPlaylist(int idx)
    {
        if (_dataList != null && _listType == ListType.Playlist)
        {
            return idx >= 0 && idx < NumItems() ? _dataList[idx] as Playlist : null;
        }
        return null;
    }

    public void SetSongData(Song[] songs)
    {
        // The type switches to Song even for a null or empty array, giving an empty song list.
        _listType = ListType.Song;
        if (songs != null && songs.Length > 0)
        {
            _dataList = new ArrayList(songs.Length);
            for(int i = 0; i < songs.Length; i++)
            {
                _dataList.Add(songs[i]);
            }
        }
        else
        {
            _dataList = new ArrayList();
        }
        
        SortData();

        UpdateFilteredData();
    }

    public void SetPlaylistData(Playlist[] playlists)
    {
        if (playlists != null && playlists.Length > 0)
        {
            // Unlike songs, the type switches to Playlist only for a non-empty array; a null or
            // empty array keeps the previous type with an empty list.
            _listType = ListType.Playlist;
            _dataList = new ArrayList(playlists.Length);
            for (int i = 0; i < playlists.Length; i++)
            {
                // Don't show playlists that don't have songs.
                if (playlists[i].GetNumSongs() > 0)
                {
                    _dataList.Add(playlists[i]);
                }
            }
            // Releases the spare capacity left by skipped empty playlists.
            _dataList.TrimToSize();
        }
        else
        {
            _dataList = new ArrayList();
        }

        SortData();

        UpdateFilteredData();
    }

    public string SearchFilter()
    {
        return _searchFilter;
    }

    public void SetSearchFilter(string searchFilter)
    {
        // Setting the same text again does nothing, so the populator is not rebuilt.
        if (!_searchFilter.Equals(searchFilter))
        {
            _searchFilter = searchFilter;
            UpdateFilteredData();
        }
    }

    public NewMusicPlayerUI.SongFilter SortFilter()
    {
        return _sortFilter;
    }

    public void SetSortFilter(NewMusicPlayerUI.SongFilter filter)
    {
        if (_sortFilter != filter)
        {
            _sortFilter = filter;

            SortData();

            UpdateFilteredData();
        }
    }

    private void SortData()
    {
        if (NumItems() == 0)
            return;

        // Playlists are always sorted by name, whatever _sortFilter holds.
        if (_listType == ListType.Playlist)
        {
            IComparer comparer = new PlaylistNameComparer();
            _dataList.Sort(comparer);
        }
        else
        {
            if (_sortFilter == NewMusicPlayerUI.SongFilter.ByArtist)
            {
                IComparer comparer = new BySongArtistComparer();
                _dataList.Sort(comparer);
            }
            else
            {
                IComparer comparer = new BySongTitleComparer();
                _dataList.Sort(comparer);
            }
        }
    }

    private void UpdateFilteredData()
    {
        if (_dataList == null)
        {
            return;
        }
            
        if (_searchFilter == string.Empty)
        {
            // If we don't have a filter, just use the full, unfiltered list.
            _filteredList = _dataList.Clone() as ArrayList;
        }
        else
        {
            // Our search field is not empty, so build a filtered list.
            _filteredList = new ArrayList();
            // Matching is a case-insensitive substring test, so "LOVE" matches a song titled
            // "Lovely Day" or an artist whose name contains "love".
            string filter = _searchFilter.ToLowerInvariant();

            for(var i = 0; i < _dataList.Count; i++)
            {
                if (_listType == ListType.Song)
                {
                    Song curSong = _dataList[i] as Song;
                    string artist = curSong.GetArtist().ToLowerInvariant();
                    string title = curSong.GetTitle().ToLowerInvariant();
                    if (artist.Contains(filter) || title.Contains(filter))
                    {
                        _filteredList.Add(curSong);
                    }
                }
                else if (_listType == ListType.Playlist)
                {
                    Playlist curPlaylist = _dataList[i] as Playlist;
                    string name = curPlaylist.Name.ToLowerInvariant();
                    if (name.Contains(filter))
                    {
                        _filteredList.Add(curPlaylist);
                    }
                }
            }
        }

        RefreshInfititeList();
    }

    private void RefreshInfititeList()
    {
        if (_filteredList == null || _populator == null)
        {
            return;
        }

        // The populator is rebuilt from the filtered list after every sort or filter change;
        // without a populator, nothing happens.
        _populator.InitTableView(_filteredList);
    }
}
