// Stand-in of the sign-in (game services) platform: it prints what is reported and calls back.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social.ReportScore " + board + " " + score);
			callback(true);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
			callback(true);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback) => callback(new IAchievement[0]);
		public static void ShowLeaderboardUI() => Debug.Log("Social.ShowLeaderboardUI");
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	// The scripts name this namespace only.
	public class GameCenterPlatform
	{
	}
}
