/*
 * Sets up the rewards scene from values the calling scene leaves in static fields. Once
 * initialised, it builds a RewardsController from them, starts the reveal, and clears the hand-off
 * fields so a later visit cannot reuse old rewards.
 */
using UnityEngine;

using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
    public sealed class RewardsLocalDirector : LocalDirector
    {
        public static string                        s_exitScene                     = string.Empty;
        public static string                        s_characterID                   = string.Empty;
        public static RewardsContainer              s_rewards                       = null;
        public static TrainRewardModel              s_trainModel                    = null;
        /// <summary>
        /// Not cleared here; RewardsController reads it when leaving and resets it after an
        /// interstitial request or a watched rewarded ad.
        /// </summary>
        public static bool                          s_showInterstitial              = false;

        [SerializeField]
        private RewardsView                         m_view                          = null;

        private LocalisationService                 m_localisationService           = null;

        protected override void OnRegisteringLocalServices()
        {
            m_localisationService = GlobalDirector.Service<LocalisationService>();
        }

        protected override void StartInitialisedState()
        {
            DisplayRewards();
        }

        private void DisplayRewards()
        {
            m_localisationService.OnLanguageChanged -= DisplayRewards;

            // The controller is built before the statics are reset, because its constructor reads
            // s_rewards and s_characterID.
            var controller = new RewardsController(this, m_view, s_rewards, s_characterID);
            controller.SetExitScene(s_exitScene);
            controller.StartRewarding(s_trainModel);

            s_rewards = null;
            s_trainModel = null;
            s_exitScene = string.Empty;
            s_characterID = string.Empty;
        }
    }
}
