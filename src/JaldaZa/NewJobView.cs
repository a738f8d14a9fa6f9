/*
 * Presents the new-job screen: it places the character, shows the league card and the offer and
 * makeover texts, and turns OnSwapOutfit and OnMakeover calls into the events NewJobController
 * handles in its Makeover state. CanvasView gives the controller a parent for the outfit reveal
 * particles.
 */
namespace JaldaZa
{
    using CoreFramework;
    using FrameworkOverlay;
    using System;
    using TMPro;
    using UnityEngine;

    public sealed class NewJobView : SceneFSMView
    {
        [SerializeField]
        private RectTransform m_canvas;

        [SerializeField]
        private Transform m_playerHolder;

        [SerializeField]
        private LeagueItemView m_leagueItemView;

        [SerializeField]
        private TextMeshProUGUI m_offerText;

        [SerializeField]
        private TextMeshProUGUI m_makeOverText;

        private CharacterView m_characterView;

        public event Action OnSwapOutfitRequested;
        public event Action OnStateTransitionRequested;

        public RectTransform CanvasView { get { return m_canvas; } }

        #region SceneFSMView methods

        public void SetPlayer(CharacterController characterController)
        {
            characterController.AttachTo(m_playerHolder);
            // Stored for OnCelebrate, which only works after SetPlayer has run.
            m_characterView = characterController.CharacterView;
        }

        public void SetLeague(LeagueData leagueData)
        {
            m_leagueItemView.Initialise(leagueData);
        }

        public void SetOfferText(string text)
        {
            m_offerText.SafeText(text);
        }

        public void SetMakeOverText(string text)
        {
            m_makeOverText.SafeText(text);
        }

        /// <summary>
        /// The flags are set before the trigger so both are in place when it fires.
        /// </summary>
        public void OnCelebrate()
        {
            m_characterView.SetAnimationEnd(true);
            m_characterView.SetAnimationSuccess(true);
            m_characterView.Trigger(AnimationIdentifiers.k_triggerEnd);
        }

        /// <summary>
        /// Only raises the event; the controller does the outfit change. Nothing happens unless the
        /// controller has subscribed, which it does on entering Makeover.
        /// </summary>
        public void OnSwapOutfit()
        {
            OnSwapOutfitRequested.SafeInvoke();
        }

        public void OnMakeover()
        {
            OnStateTransitionRequested.SafeInvoke();
        }

        #endregion
    }
}
