// Stand-in for the ad network's SDK: the banner and interstitials show nothing (an interstitial closes at
// once), and a rewarded ad is always ready and reports itself watched, at once unless a test holds it
// playing (s_testHoldRewarded) until it calls FinishRewarded. Every request is recorded in s_calls for a
// test to read.
using System;
using System.Collections.Generic;

namespace Backends
{
	public static class AdNetworkStub
	{
		public static readonly List<string> s_calls = new List<string>();

		public static void ShowBanner()
		{
			s_calls.Add("Banner");
		}

		public static void ShowInterstitial(Action onClosed)
		{
			s_calls.Add("Interstitial");
			onClosed();
		}

		public static bool IsRewardedReady()
		{
			return true;
		}

		public static bool s_testHoldRewarded = false;
		private static Action<bool> s_playingRewarded = null;

		public static void ShowRewarded(Action<bool> onFinished)
		{
			s_calls.Add("Rewarded");
			if (s_testHoldRewarded)
			{
				s_playingRewarded = onFinished;
				return;
			}
			onFinished(true);
		}

		public static void FinishRewarded(bool watched)
		{
			Action<bool> onFinished = s_playingRewarded;
			s_playingRewarded = null;
			onFinished(watched);
		}
	}
}
