/*
 * Holds one leaderboard entry built from a score server response; Song.UpdateScores leaves
 * position at its default of zero.
 */
using System;

[Serializable]
public struct ScoreItem
{
	public int score;
	public int userId;
	public string username;
	public string avatar;
	public string country;
	public int position;

	public ScoreItem(int score, int userId, string username, string avatar, string country, int position = 0)
	{
		this.score = score;
		this.userId = userId;
		this.username = username;
		this.avatar = avatar;
		this.country = country;
		this.position = position;
	}
}
