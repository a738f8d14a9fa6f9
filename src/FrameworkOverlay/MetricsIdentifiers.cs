/*
 * Static readonly string keys for metrics: item and event names, event categories under the k_type
 * prefix, acquisition sources and ad channels. It also provides a lookup from channel to
 * acquisition source. Other code reads the values by field name.
 */
using System.Collections.Generic;

namespace FrameworkOverlay
{
	/// <summary> 
	/// Metrics identifiers.
	/// 
	/// Also it's used for recording conversions from AD campaigns
	/// </summary>
	public class MetricsIdentifiers
	{
		public static readonly string k_doubleReward = "DoubleReward";

		public static readonly string k_fight     		 = "Fight";
		public static readonly string k_revive       	 = "Revive";

		public static readonly string k_shareSnap 		 = "ShareSnap";
		public static readonly string k_training 		 = "Training";

		public static readonly string k_outfits 		 = "Outfits";
		public static readonly string k_recruit 		 = "Recruit";
		public static readonly string k_unlock 			 = "Unlock";

		public static readonly string k_leagueReached	 = "LeagueReached";

		public static readonly string k_bossDefeated	 = "BossDefeated";
		public static readonly string k_randomDefeated	 = "RandomDefeated";

		public static readonly string k_singlePlayer  	 = "Singleplayer";

		public static readonly string k_video			 = "Video";

		public static readonly string k_shopAd			 = "ShopAd";

		public static readonly string k_typeAchievement  = "Achievement";
		public static readonly string k_typeConversion	 = "Conversion";
		public static readonly string k_typeGameplay	 = "Gameplay";
		public static readonly string k_typePurchase	 = "Purchase";
		public static readonly string k_typeReward		 = "Reward";

		//Custom event for cross promotion ad campaign
		public static readonly string k_playerCrossPromoPlay = "player_crossPromo_play";
		public static readonly string k_finishedTutorial     = "TutorialDone";

		public static readonly string k_acquisitionAdWords	 = "AdWords";
		public static readonly string k_acquisitionAppLike	 = "AppLike";
		public static readonly string k_acquisitionFacebook	 = "Facebook";
		public static readonly string k_acquisitionGoogleAds = "GoogleAds";

		public static readonly string k_channelDisplay		 = "Display";
		public static readonly string k_channelYouTube		 = "YouTube";

		/// <summary>
		/// Built from the fields above. Static initialisers run in textual order, so moving this
		/// above the channel and source fields would add null keys and make type initialisation
		/// throw. Both listed channels map to GoogleAds. Any other channel has no entry, so the
		/// indexer throws KeyNotFoundException and callers need TryGetValue or ContainsKey.
		/// </summary>
		public static readonly Dictionary<string, string> k_channelsToAcquisition = new Dictionary<string, string>()
			{
				{k_channelDisplay, k_acquisitionGoogleAds},
				{k_channelYouTube, k_acquisitionGoogleAds},

			};
	}
}
