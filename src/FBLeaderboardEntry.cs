/*
 * Serializable pair of one player's score and their Facebook user.
 */
using System;

[Serializable]
public class FBLeaderboardEntry
{
	public int Score;
	public FBUser User;

	public FBLeaderboardEntry(int score, FBUser user)
	{
		Score = score;
		User = user;
	}
}
