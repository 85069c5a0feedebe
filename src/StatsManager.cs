/*
 * A lazily created singleton passing calls to Game Center and Unity's Social API; the reset's
 * result is only logged.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

/// The player's platform stats: leaderboards and achievements.
public class StatsManager
{
	static StatsManager instance;
	public static StatsManager Instance { get { return instance ?? (instance = new StatsManager()); } }

	public void ResetAchievements()
	{
		GameCenterPlatform.ResetAllAchievements(done => Debug.Log("Achievements reset: " + done));
	}

	public void ShowLeaderboardUI()
	{
		Social.ShowLeaderboardUI();
	}
}
