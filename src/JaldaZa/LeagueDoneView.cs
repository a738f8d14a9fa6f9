/*
 * Presents the league-completed screen: it parents the character under a holder, shows the league
 * card through LeagueItemView and sets the completion text.
 */
namespace JaldaZa
{
    using CoreFramework;
    using FrameworkOverlay;
    using TMPro;
    using UnityEngine;

    public sealed class LeagueDoneView : SceneFSMView
    {
        [SerializeField]
        private Transform m_playerHolder;

        [SerializeField]
        private LeagueItemView m_leagueItemView;

        [SerializeField]
        private TextMeshProUGUI m_leagueCompletedText;

        private CharacterView m_characterView;

        #region SceneFSMView methods

        public void SetPlayer(CharacterController characterController)
        {
            characterController.AttachTo(m_playerHolder);
            // Kept for OnCelebrate, which needs SetPlayer to have run first; until then
            // m_characterView is still null.
            m_characterView = characterController.CharacterView;
        }

        public void SetLeague(LeagueData leagueData)
        {
            m_leagueItemView.Initialise(leagueData);
        }

        public void SetCompletedText(string text)
        {
            m_leagueCompletedText.SafeText(text);
        }

        /// <summary>
        /// Both flags are set before the trigger so they are already in place when the end trigger
        /// fires.
        /// </summary>
        public void OnCelebrate()
        {
            m_characterView.SetAnimationEnd(true);
            m_characterView.SetAnimationSuccess(true);
            m_characterView.Trigger(AnimationIdentifiers.k_triggerEnd);
        }

        #endregion
    }
}
