// Stand-in for the ad network's SDK: the banner and interstitials show nothing (an interstitial closes at
// once), and a rewarded ad is always ready and reports itself watched. Every request is recorded in
// s_calls for a test to read.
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

		public static void ShowRewarded(Action<bool> onFinished)
		{
			s_calls.Add("Rewarded");
			onFinished(true);
		}
	}
}
