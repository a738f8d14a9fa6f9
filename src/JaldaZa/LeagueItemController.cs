/*
 * Controls one league card in the league list. On construction it fires Next; entering Intro
 * checks whether the league is unlocked and fires Idle or Tease accordingly. Only while in Idle
 * does it listen to the view's selection event and re-raise it as OnLeagueRequested with the
 * league id. A card that went to Tease therefore reports no selection unless it later reaches
 * Idle.
 */
namespace JaldaZa
{
    using CoreFramework;
    using FrameworkOverlay;
    using System;
    using UnityEngine;

    public sealed class LeagueItemController : SceneFSMController
    {
        private const string k_actionNext = "Next";
        private const string k_actionIdle = "Idle";
        private const string k_actionTease = "Tease";
        private const string k_actionUnlock = "Unlock";

        private const string k_stateIntro = "Intro";
        private const string k_stateIdle = "Idle";

        public event Action<String> OnLeagueRequested;

        private LeagueItemView m_view;
        private LeagueData m_leagueData;
        private GameProgressService m_gameProgressService;

        /// <summary>
        /// Exposes the view so the list controller can add it to its own view.
        /// </summary>
        public LeagueItemView LeagueItemView { get { return m_view; } }

        public LeagueItemController(LocalDirector localDirector, LeagueItemView view, LeagueData leagueData) : base(localDirector, view, string.Empty)
        {
            m_view = view;
            m_leagueData = leagueData;

            m_gameProgressService = GlobalDirector.Service<GameProgressService>();

            m_fsm.RegisterStateCallback(k_stateIntro, EnterStateIntro);
            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);

            m_fsm.ExecuteAction(k_actionNext);
        }

        public override void OnDispose()
        {
            base.OnDispose();
        }

        #region States

        private void EnterStateIntro()
        {
            if (m_gameProgressService.IsLeagueUnlocked(m_leagueData.m_id))
            {
                m_fsm.ExecuteAction(k_actionIdle);
            }
            else
            {
                m_fsm.ExecuteAction(k_actionTease);
            }
        }

        private void EnterStateIdle()
        {
            m_view.OnLeagueSelected += OnLeagueSelected;
        }
  
        private void OnLeagueSelected()
        {
            OnLeagueRequested.SafeInvoke(m_leagueData.m_id);
        }

        private void ExitStateIdle()
        {
            // Unsubscribing here pairs with the subscription on entry, so re-entering Idle does
            // not attach the handler twice.
            m_view.OnLeagueSelected -= OnLeagueSelected;
        }

        #endregion
    }
}
