/*
 * Entry point of the fight choice scene. Whatever opens the scene sets the league and player IDs
 * in the statics. Once the connection service reports connected and localisation has loaded, it
 * builds the FightChoiceController from those IDs and clears them.
 */
using CoreFramework;
using FrameworkOverlay;

using UnityEngine;

namespace JaldaZa
{
    public sealed class FightChoiceLocalDirector : LocalDirector
    {
        /// <summary>
        /// Set before the scene loads and read once by CreateController, which then resets it to
        /// empty.
        /// </summary>
        public static string s_leagueID         = string.Empty;
        public static string s_playerCharacterID = string.Empty;

        [SerializeField]                    private FightChoiceView     m_View                  = null;

        private GameProgressService         m_gameProgressService   = null;
        private LocalisationService         m_localisationService   = null;

        protected override void OnRegisteringLocalServices()
        {
            m_gameProgressService   = GlobalDirector.Service<GameProgressService>();
            m_localisationService   = GlobalDirector.Service<LocalisationService>();
        }

        protected override void StartInitialisedState()
        {
            GlobalDirector.Service<ConnectionService>().CallWhenConnected(() => 
            {
                // If localisation is not loaded yet, creation is deferred until the
                // OnLanguageChanged event fires.
                if (m_localisationService.m_loaded)
                {
                    CreateController();
                }
                else
                {
                    m_localisationService.OnLanguageChanged += CreateController;
                }
            });
        }

        private void CreateController()
        {
            // Unsubscribing first means the controller is built once, even if the language changes
            // again later.
            m_localisationService.OnLanguageChanged -= CreateController;
            new FightChoiceController(this, m_View, s_playerCharacterID, s_leagueID);
            // The constructor has already received the IDs, so clearing them here keeps stale
            // values from reaching a later visit.
            s_leagueID = string.Empty;
            s_playerCharacterID = string.Empty;
        }
    }
}
