// Stand-in for the platform's achievements (game centre / play games): records each increment,
// progress report and reset, for a test to read.
using System.Collections.Generic;

namespace Backends
{
	public static class PlatformAchievementsStub
	{
		public static readonly List<string> s_calls = new List<string>();

		public static void Increment(string achievementID, int amount)
		{
			s_calls.Add("Increment " + achievementID + " " + amount);
		}

		public static void SetProgress(string achievementID, int progress)
		{
			s_calls.Add("Progress " + achievementID + " " + progress);
		}

		public static void ResetAll()
		{
			s_calls.Add("ResetAll");
		}
	}
}
