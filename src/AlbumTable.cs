/*
 * Loads album rows from a CSV text asset into RowList, skipping the first grid row as a header and
 * reading columns 0 to 4 of each later row; IsLoaded turns true only after every row is added.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlbumTable
{
	public class Row {
		public string AlbumID;
		public string AlbumName;
		public string AlbumDetail;
		public string AlbumTheme;
		public List<string> AlbumSongs;
	}
	
	private bool isLoaded;
	public bool IsLoaded { get { return isLoaded; } }

	List<Row> rowList = new List<Row>();
	public List<Row> RowList { get {return rowList;}}

	public void Load(TextAsset csv) {
		// Clearing first makes a second Load replace the rows instead of appending.
		rowList.Clear();
		
		string[][] grid = CsvParser2.Parse(csv.text);
		for(int i = 1 ; i < grid.Length; i ++) {
			Row row = new Row();

			row.AlbumID = grid[i][0];
			row.AlbumName = grid[i][1];
			row.AlbumDetail = grid[i][2];
			row.AlbumTheme = grid[i][3];

			string albumSongsString = grid[i][4];
			// An empty cell still gives one empty entry, because Split returns the whole string.
			string[] albumSongs = albumSongsString.Split('-');
			row.AlbumSongs = new List<string>();
			row.AlbumSongs.AddRange(albumSongs);

			rowList.Add(row);
		}
		
		isLoaded = true;
	}
}
