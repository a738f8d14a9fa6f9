/*
 * Bridges other scenes into the customise screen. Callers set the static request fields before
 * loading it. Once the connection service reports a connection, it packs them into ForcedData,
 * builds the controller and resets them.
 */
using UnityEngine;
using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
	public sealed class CustomiseLocalDirector : LocalDirector
	{

		[SerializeField] 
		private CustomiseView m_View = null;

        /// <summary>
        /// One-shot requests set from other scenes; null, empty or -1 means none.
        /// </summary>
        public static string s_exitSceneID = null;
        public static string s_characterID = string.Empty;
		public static string s_forceLeague = string.Empty;
		public static string s_forceType = string.Empty;
        public static bool   s_isPurchase = false;
        public static int    s_forceHairIndex = -1;
        public static int    s_forceSuitIndex = -1;

		protected override void OnRegisteringLocalServices()
		{
        }

        protected override void StartInitialisedState()
        {
            ConnectionService connectionService = GlobalDirector.Service< ConnectionService >();
            connectionService.CallWhenConnected(() => {
                // With no character requested, the first character is used.
                if (s_characterID == string.Empty) {
                    s_characterID = GlobalDirector.Service< GameProgressService >().GetFirstCharacterID();
                }

                CustomiseController.ForcedData forcedData = new CustomiseController.ForcedData();
                forcedData.m_characterID = s_characterID;
                forcedData.m_leagueID = s_forceLeague;
                forcedData.m_type = s_forceType;
                forcedData.m_isPurchase = s_isPurchase;
                forcedData.m_hairIndex = s_forceHairIndex;
                forcedData.m_suitIndex = s_forceSuitIndex;

                CustomiseController controller = new CustomiseController(this, m_View, forcedData);
                // A requested exit scene is passed on once and then cleared.
                if (s_exitSceneID != null) {
                    controller.SetExitScene(s_exitSceneID);
                    s_exitSceneID = null;
                }

                // Resetting here means a later visit without fresh requests opens the plain
                // screen.
                s_characterID = string.Empty;
                s_forceLeague = string.Empty;
                s_forceType = string.Empty;
                s_forceSuitIndex = -1;
                s_forceHairIndex = -1;
                s_isPurchase = false;
            });
        }

    }

}
