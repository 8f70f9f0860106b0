/*
 * Reads a song list from a CSV asset into rows, one per line after the header; other code looks
 * rows up by SongID. Each Load clears and refills the same list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SongTable
{
	public class Row {
		public string SongID;
		public string SongName;
		public string SongFile;
		public string Author;
		public int LevelToUnlock;
		public int MusicToUnlock;
		public int DiamondToUnlock;
		public int VideoToUnlock;
	}

	List<Row> rowList = new List<Row>();
	public List<Row> RowList { get {return rowList;}}

	public void Load(TextAsset csv) {
		rowList.Clear();

		string[][] grid = CsvParser2.Parse(csv.text);
		// Starts at 1 to skip the header row. Columns: SongID, SongName, SongFile, Author,
		// LevelToUnlock, MusicToUnlock, DiamondToUnlock, VideoToUnlock.
		for(int i = 1 ; i < grid.Length; i ++) {
			Row row = new Row();

			row.SongID = grid[i][0];
			row.SongName = grid[i][1];
			row.SongFile = grid[i][2];
			row.Author = grid[i][3];
			// int.Parse throws on an empty or non-numeric cell, and a line with fewer than eight
			// cells throws when it is indexed. Either way, rowList keeps only the rows read before
			// that line.
			row.LevelToUnlock = int.Parse(grid[i][4]);
			row.MusicToUnlock = int.Parse(grid[i][5]);
			row.DiamondToUnlock = int.Parse(grid[i][6]);
			row.VideoToUnlock = int.Parse(grid[i][7]);

			rowList.Add(row);
		}
	}
}
