namespace CoreFramework
{
	/// <summary>
	/// Identifiers for all Popup prefabs
	/// </summary>
	public class PopupIdentifiers 
	{
		#region Game Popups
		public static readonly string k_popupGameInfo		= "GameInfo";
		public static readonly string k_popupGameQuestion   = "GameQuestion";
		public static readonly string k_popupGameConnecting = "GameConnecting";
		/// <summary>
		/// The rate popup the game uses in place of the framework's PopupRate.
		/// </summary>
		public static readonly string k_popupGameRate		= "GameRate"			;

		public static readonly string k_popupSkipTime		 = "SkipTime";

		public static readonly string k_popupTrainingTeaser	= "TrainingTeaser";
		public static readonly string k_popupTrainingPlay	= "TrainingPlay";

		public static readonly string k_popupWelcomeBack     = "WelcomeBack";
		public static readonly string k_popupFightInfo		 = "FightInfo";

		public static readonly string k_popupTraining		 = "TrainPopup";
		#endregion

		#region Framework Popups

		/// <summary>
		/// Identifier for generic popup appears (usually appears from outside the screen and has a continue button to close the screen,
		/// In the prefab ensure you have a PopupInfoView component
		/// </summary>
		public static readonly string k_popupInfo  			= "PopupInfo";

		/// <summary>
		/// Identifier for the generic popup that appears (usually appears from outside the screen and has yes/no buttons to close the screen
		/// In the prefab ensure you have a PopupQuestionView component
		/// </summary>
		public static readonly string k_popupQuestion   	= "PopupYesNo";

		/// <summary>
		/// Identifier for a toast notification for achievements (appears at the bottom of the screen, useful for notifying without stopping current play)
		/// In the prefab ensure you have a ToastAchievementView component
		/// </summary>
		public static readonly string k_toastAchievement    = "ToastAchievement";

		/// <summary>
		/// Identifier for a popup a rate the game.
		/// In the prefab ensure you have a PopupRateView component
		/// </summary>
		public static readonly string k_popupRate   		= "PopupRate";

		/// <summary>
		/// Identifier for the popup to display the Privacy Notice.
		/// In the prefab ensure you have a PopupPrivacyNoticeView component
		/// </summary>
		public static readonly string k_popupPrivacyNotice  = "PopupPrivacyNotice";

		/// <summary>
		/// Identifier for the popup showing that the client is trying to connect to the server
		/// In the prefab ensure you have a PopupConnectingView component
		/// </summary>
		public static readonly string k_popupConnecting  = "PopupConnecting";

		/// <summary>
		/// Identifier for the popup that appears when two user accounts clash with each other. e.g. logging in to an existing account
		/// In the prefab ensure you have a PopupAccountClashView component
		/// </summary>
		public static readonly string k_popupAccountClash  	= "PopupAccountClash";

		/// <summary>
		/// Identifier for the popup showing invite for the game on social media
		/// In the prefab ensure you have a PopupGameInviteView component
		/// </summary>
		public static readonly string k_popupGameInvite  	    = "PopupGameInvite";

		/// <summary>
		/// Identifier for the popup showing news about the game
		/// In the prefab ensure you have a PopupGameNewsView component
		/// </summary>
		public static readonly string k_popupGameNews  	        = "PopupGameNews";
		#endregion
	}
}
