/*
 * Serializable list of leaderboard entries, starting empty rather than null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FBLeaderboardData
{
	public List<FBLeaderboardEntry> Entries = new List<FBLeaderboardEntry>();
	
}
