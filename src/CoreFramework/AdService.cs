using System;

namespace CoreFramework
{
	/// <summary>
	/// The ad placements: banner, interstitial and rewarded video, shown through the ad network.
	/// </summary>
	public class AdService : Service
	{
		public void ShowBanner()
		{
			Backends.AdNetworkStub.ShowBanner();
		}

		public void ShowInterstitial(Action onClosed)
		{
			Backends.AdNetworkStub.ShowInterstitial(() => onClosed.SafeInvoke());
		}

		public bool AreRewardedAdsReady()
		{
			return Backends.AdNetworkStub.IsRewardedReady();
		}

		/// <summary>
		/// The callback gets true when the ad was watched to the end.
		/// </summary>
		public void ShowRewardedAd(Action<bool> onFinished)
		{
			Backends.AdNetworkStub.ShowRewarded(watched => onFinished.SafeInvoke(watched));
		}
	}
}
