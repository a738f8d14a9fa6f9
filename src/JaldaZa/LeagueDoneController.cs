/*
 * Drives the league-completed scene. The constructor looks up the league and character from the
 * ids LeagueDoneLocalDirector stored in static fields, builds the character, fills the view with
 * the character, the league card and a localised completion message, registers the state callbacks
 * and fires the first Next action. Entering Idle enables the back button and asks for a rating if
 * none has been requested yet; leaving Idle removes the back button.
 */
namespace JaldaZa
{
    using CoreFramework;
    using FrameworkOverlay;
    using UnityEngine;

    public sealed class LeagueDoneController : SceneFSMController
    {
        private const string k_actionNext = "Next";

        private const string k_stateIntro = "Intro";
        private const string k_stateIdle = "Idle";

		private LeagueDoneView m_view;

        private LeagueService m_leagueService;
        private RatingService m_ratingService;
        private GameProgressService m_gameProgressService;
        private CharacterFactory m_characterFactory;

        private LeagueData m_leagueData;

        public LeagueDoneController(LocalDirector localDirector, LeagueDoneView view) : base(localDirector, view, SceneIdentifiers.k_characterDetails)
        {
            m_view = view;

            m_ratingService = GlobalDirector.Service<RatingService>();
            m_leagueService = GlobalDirector.Service<LeagueService>();
            // This must run before LeagueDoneLocalDirector clears s_leagueID, which happens right
            // after this constructor returns.
            m_leagueData = m_leagueService.GetLeague(LeagueDoneLocalDirector.s_leagueID);
            m_gameProgressService = GlobalDirector.Service<GameProgressService>();
            m_characterFactory = GlobalDirector.Factory<CharacterFactory>();

            CharacterModel characterModel = m_gameProgressService.GetCharacter(LeagueDoneLocalDirector.s_characterID);
            CharacterController characterController = m_characterFactory.CreateCharacter(characterModel);
            m_view.SetPlayer(characterController);
            m_view.SetLeague(m_leagueData);

            // The league id is localised on its own and passed as an argument to the
            // LeagueCompletedBody string, along with the character name.
            m_view.SetCompletedText(LocalisationExtension.LocaliseGame("LeagueCompletedBody", characterModel.m_name, LocalisationExtension.LocaliseGame(m_leagueData.m_id)));

            m_fsm.RegisterStateCallback(k_stateIntro, EnterStateIntro);
            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);

            // Callbacks are registered before this action so that entering the next state runs
            // them.
            m_fsm.ExecuteAction(k_actionNext);
        }

        public override void OnDispose()
        {
            base.OnDispose();
        }

        #region States

        private void EnterStateIntro()
        {
        }

        private void EnterStateIdle()
        {
            RegisterBackButton();
            if (!m_ratingService.Requested)
            {
                m_ratingService.RequestRating();
            }
        }

        private void ExitStateIdle()
        {
            UnregisterBackButton();
        }

        #endregion
    }
}
