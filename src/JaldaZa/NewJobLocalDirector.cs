/*
 * Scene director that starts the new-job ceremony once the scene is initialised, by handing its
 * view to a new NewJobController.
 */
namespace JaldaZa
{
    using CoreFramework;
    using FrameworkOverlay;
    using UnityEngine;

    public sealed class NewJobLocalDirector : LocalDirector
    {
        public static string s_characterID = string.Empty;
        public static string s_leagueID = string.Empty;

        [SerializeField]
        private NewJobView m_view;

        [SerializeField]
        private string m_leagueID = "League00";

        private LocalisationService m_localisationService;

        public NewJobLocalDirector()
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
            new NewJobController(this, m_view);

            // The controller has already consumed both ids in its constructor. Clearing them means
            // each id pair drives a single ceremony and must be set again for the next one.
            s_characterID = string.Empty;
            s_leagueID = string.Empty;
        }
    }
}
