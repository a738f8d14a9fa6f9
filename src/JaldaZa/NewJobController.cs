/*
 * Runs the new-job ceremony. The constructor reads the character and league from
 * NewJobLocalDirector's static ids, builds the character, fills in the offer and makeover texts
 * and fires Next. In Idle the back button moves forward by firing Next again, and a rating is
 * requested if none was yet. In Makeover it listens for two view events. Swapping the outfit plays
 * a reveal, then equips the league's first unlocked suit, saves and primes
 * CustomiseLocalDirector's statics; the other event switches to the customise scene.
 */
namespace JaldaZa
{
    using CoreFramework;
    using FrameworkOverlay;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public sealed class NewJobController : SceneFSMController
    {
        private const string k_actionNext = "Next";

        private const string k_stateIntro = "Intro";
        private const string k_stateIdle = "Idle";
        private const string k_stateMakeover = "Makeover";

        private const string k_particleOutfit = "Prefabs/Particles/OutfitReveal";

        private NewJobView m_view;

        private LeagueService m_leagueService;
        private GameProgressService m_gameProgressService;
        private CharacterFactory m_characterFactory;
        private RatingService m_ratingService;
        private OutfitService m_outfitService;

        private CharacterModel m_characterModel;
        private CharacterController m_characterController;

        private LeagueData m_leagueData;

        private Coroutine m_coroutine;

        public NewJobController(LocalDirector localDirector, NewJobView view) : base(localDirector, view, SceneIdentifiers.k_customise)
        {
            m_view = view;

            m_ratingService = GlobalDirector.Service<RatingService>();
            m_outfitService = GlobalDirector.Service<OutfitService>();
            m_leagueService = GlobalDirector.Service<LeagueService>();
            // Both ids are read here, before NewJobLocalDirector clears them after this
            // constructor returns.
            m_leagueData = m_leagueService.GetLeague(NewJobLocalDirector.s_leagueID);
            m_gameProgressService = GlobalDirector.Service<GameProgressService>();
            m_characterFactory = GlobalDirector.Factory<CharacterFactory>();

            m_characterModel = m_gameProgressService.GetCharacter(NewJobLocalDirector.s_characterID);
            m_characterController = m_characterFactory.CreateCharacter(m_characterModel);
            m_view.SetPlayer(m_characterController);
            m_view.SetLeague(m_leagueData);

            m_view.SetOfferText(LocalisationExtension.LocaliseGame("JobOffer", m_characterModel.m_name, LocalisationExtension.LocaliseGame(m_leagueData.m_id)));
            m_view.SetMakeOverText(LocalisationExtension.LocaliseGame("MakeOverTime", LocalisationExtension.LocaliseGame(m_leagueData.m_id)));

            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);
            m_fsm.RegisterStateCallback(k_stateMakeover, EnterStateMakeover);

            m_fsm.ExecuteAction(k_actionNext);
        }

        public override void OnDispose()
        {
            base.OnDispose();
        }

        #region States

        private void EnterStateIdle()
        {
            // The back button is bound to OnMakeOverRequested rather than leaving the scene, so
            // pressing back moves the FSM on with Next.
            RegisterBackButton(OnMakeOverRequested);
            if (!m_ratingService.Requested)
            {
                m_ratingService.RequestRating();
            }
        }

        private void OnMakeOverRequested()
        {
            m_fsm.ExecuteAction(k_actionNext);
        }

        private void ExitStateIdle()
        {
            UnregisterBackButton(OnMakeOverRequested);
        }

        private void EnterStateMakeover()
        {
            m_view.OnSwapOutfitRequested += OnSwapOutfitRequested;
            m_view.OnStateTransitionRequested += OnStateTransitionRequested;
        }

        #endregion

        #region Callbacks

        private void OnSwapOutfitRequested()
        {
            // The outfit change runs in the callback, so it happens after the reveal particles and
            // sound have been playing for half a second.
            m_coroutine = GlobalDirector.ExecuteCoroutine(StaggerRevealOutfit(delegate() {
                // GetFirst picks the first unlocked suit for this league. The same index is
                // applied to the saved model, to the visible character and to s_forceSuitIndex, so
                // all three agree.
                List<OutfitData> suits = m_outfitService.GetUnlockedSuits(m_leagueData.m_id);
                m_outfitService.ApplyOutfitPart(m_characterModel, OutfitIdentifiers.k_typeSuit, suits.GetFirst().m_index);
                m_characterController.SetSuit(suits.GetFirst().m_index);
                // The save is requested after the model change so that the new suit persists.
                m_gameProgressService.RequestSave();

                // These statics tell the customise scene which character, league, category and
                // suit to open on once OnStateTransitionRequested switches to it.
                CustomiseLocalDirector.s_characterID = m_characterModel.m_id;
                CustomiseLocalDirector.s_forceLeague = m_leagueData.m_id;
                CustomiseLocalDirector.s_forceType = "Suit";
                CustomiseLocalDirector.s_forceSuitIndex = suits.GetFirst().m_index;
            }));
        }

        private IEnumerator StaggerRevealOutfit(Action callback)
        {
            // Particles are parented to the view's canvas and spawned before the wait, so they
            // play during it.
            ResourceUtils.LoadAndInstantiateGameObject(k_particleOutfit, m_view.CanvasView);

            m_audioService.PlaySFX(AudioIdentifiers.k_sfxOutfitReveal);
            yield return new WaitForSeconds(0.5f);
            callback.SafeInvoke();
        }

        private void OnStateTransitionRequested()
        {
            m_sceneService.SwitchToScene(SceneIdentifiers.k_customise);
        }

        #endregion
    }
}
