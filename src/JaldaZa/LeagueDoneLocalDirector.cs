/*
 * Scene director that opens the league-completed ceremony once the scene is initialised, handing
 * its view to a new LeagueDoneController.
 */
namespace JaldaZa
{
    using CoreFramework;
    using FrameworkOverlay;
    using UnityEngine;

    public sealed class LeagueDoneLocalDirector : LocalDirector
    {
        public static string s_characterID = string.Empty;
        public static string s_leagueID = string.Empty;

        [SerializeField]
        private LeagueDoneView m_view;

        [SerializeField]
        private string m_leagueID = "League00";

        private LocalisationService m_localisationService;

        public LeagueDoneLocalDirector()
        {
        }

        protected override void OnRegisteringLocalServices()
        {
            m_localisationService = GlobalDirector.Service<LocalisationService>();
        }

    	protected override void StartInitialisedState()
        {
            ShowCeremony();
        }

        private void ShowCeremony()
        {
    		m_localisationService.OnLanguageChanged -= ShowCeremony;
            new LeagueDoneController(this, m_view);

            // The controller has already read both ids in its constructor. Clearing them makes
            // each pair of ids good for one ceremony, so callers must set them again before the
            // next visit.
            s_characterID = string.Empty;
            s_leagueID = string.Empty;
        }
    }
}
