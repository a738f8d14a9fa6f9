namespace CoreFramework
{
	/// <summary>
	/// Reports game events to the platform's achievements: an event adds its amount to the achievement
	/// of that id (with the value appended when one is given); a progress event sets its progress.
	/// </summary>
	public class AchievementService : Service
	{
		public void LogEvent(string eventID, int amount)
		{
			Backends.PlatformAchievementsStub.Increment(eventID, amount);
		}

		public void LogEventWithValue(string eventID, object value, int amount)
		{
			Backends.PlatformAchievementsStub.Increment(eventID + "_" + value, amount);
		}

		public void LogEventWithProgress(string eventID, int progress)
		{
			Backends.PlatformAchievementsStub.SetProgress(eventID, progress);
		}

		public void ClearAchievements()
		{
			Backends.PlatformAchievementsStub.ResetAll();
		}
	}
}
