/*
 * Unity view for the fight choice screen. It attaches the player and opponent characters to their
 * holders and fills in the league, title, prize and bio texts. It runs the opponent reveal tween
 * and plays pose animations on the opponent's CharacterView, which SetOpponent stores. Button
 * presses and the reveal-done call are raised as events for FightChoiceController to handle.
 */
using System;

using CoreFramework;

using FrameworkOverlay;

using UnityEngine;

using DG.Tweening;
using TMPro;

namespace JaldaZa
{
    public sealed class FightChoiceView : SceneFSMView
    {
        /// <summary>
        /// Combined with a character ID to form a localisation key; ID "X" gives "BioX". The
        /// defeated format gives "LostX".
        /// </summary>
        private const string k_opponentBioFormat = "Bio{0}";
        private const string k_opponentDefeatedBioFormat = "Lost{0}";

        [SerializeField]        private Transform               m_playerHolder              = null;
        [SerializeField]        private Transform               m_opponentHolder            = null;

        [SerializeField]        private FighterItemView         m_playerView                = null;
        [SerializeField]        private FighterItemView         m_opponentView              = null;
        [SerializeField]        private TextMeshProUGUI         m_topModelTitle             = null;
        [SerializeField]        private TextMeshProUGUI         m_topModelHeader            = null;
        [SerializeField]        private TextMeshProUGUI         m_opponentBio               = null;
        [SerializeField]        private TextMeshProUGUI         m_opponentDefeatedBio       = null;

        [SerializeField]        private LeagueItemView          m_leagueItemView            = null;
        [SerializeField]        private TextMeshProUGUI         m_victoryPrizeText          = null;

        private readonly string[] k_difficultyState = { "vhard", "hard", "normal", "easy", "veasy" };

        /// <summary>
        /// Set by SetOpponent. ShowOpponentSilhouette, StartRevealCeremony, StrikePoseOppponent and
        /// ShowDefeatedOpponent all use it, so SetOpponent must be called first.
        /// </summary>
        private CharacterView m_characterOpponentView = null;

        /// <summary>
        /// Kept so that OnDestroy can stop a reveal that is still running.
        /// </summary>
        private Tweener m_revealTween = null;

        public event Action OnRevealed              = null;
        public event Action OnContinueRequested     = null;
        public event Action<string> OnFightRequested = null;

        private void OnDestroy()
        {
            TweenUtils.Stop(m_revealTween, false);
        }

        public void SetPlayer(CharacterController characterController)
        {
            m_playerView.Initialise(characterController.CharacterModel);
            characterController.AttachTo(m_playerHolder);
        }

        public void SetLeague(LeagueData leagueData)
        {
            m_leagueItemView.Initialise(leagueData, true);
        }

        public void SetOpponentTitle(string title)
        {
            m_topModelTitle.SafeText(title);
        }

        public void SetModelHeader(string header)
        {
            m_topModelHeader.SafeText(header);
        }

        /// <summary>
        /// The holder only receives the character after its item view is initialised with the
        /// model.
        /// </summary>
        public void SetOpponent(CharacterController characterController)
        {
            m_opponentView.Initialise(characterController.CharacterModel);
            characterController.AttachTo(m_opponentHolder);
            m_characterOpponentView = characterController.CharacterView;

            string bio = string.Empty;
            // Progression characters get their own bio and defeated-bio keys, and a missing key
            // yields an empty string. Other characters get a random end-game bio, and the
            // defeated-bio text is left as it was.
            if (characterController.CharacterModel.m_progressionCharacter)
            {
                string characterID = characterController.CharacterModel.m_id;
                bio = string.Format(k_opponentBioFormat, characterID).LocaliseGameOrEmpty();

                string defeatedBio = string.Format(k_opponentDefeatedBioFormat, characterID).LocaliseGameOrEmpty();
                m_opponentDefeatedBio.SafeText(defeatedBio);
            }
            else
            {
                bio = "EndGameOpponentBio".LocaliseGameRandom();
            }

            m_opponentBio.SafeText(bio);
        }

        public void ShowOpponentSilhouette()
        {
            m_characterOpponentView.ShowSilhouette();
        }

        /// <summary>
        /// Tweens progress from 0 to 1 over one second. Each step tints every opponent sprite with
        /// white scaled by progress, so the sprites fade up from black to full colour. Multiplying
        /// a Color by a float scales alpha too, which is why alpha is reset to 1: at 0.5 the tint
        /// is (0.5, 0.5, 0.5, 1) rather than half transparent.
        /// </summary>
        public void StartRevealCeremony()
        {
            float progress = 0.0f;
            m_revealTween = DOTween.To(() => progress, (float value) =>
            {
                progress = value;
                Color tintColour = Color.white * progress;
                tintColour.a = 1.0f;
                m_characterOpponentView.ColourAllSprites(tintColour);

            }, 1.0f, 1.0f);
        }

        public void StrikePoseOppponent()
        {
            m_characterOpponentView.SetAnimationSuccess(true);
            m_characterOpponentView.Trigger(AnimationIdentifiers.k_triggerSnap);
        }

        public void ShowDefeatedOpponent()
        {
            m_characterOpponentView.SetAnimationEnd(false);
            m_characterOpponentView.Trigger(AnimationIdentifiers.k_triggerEnd);
        }

        public void SetPrize(string prize)
        {
            m_victoryPrizeText.SafeText(prize);
        }

        public void OnContinuePressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnContinueRequested.SafeInvoke();
        }

        /// <summary>
        /// Raises OnRevealed; FightChoiceController only hooks up continue input once this has been
        /// called.
        /// </summary>
        public void TriggerRevealDone()
        {
            OnRevealed.SafeInvoke();
        }

        public void OnFightPressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            // Sends the ID stored in the opponent item view; FightChoiceController passes it on as
            // the fight opponent ID.
            OnFightRequested.SafeInvoke(m_opponentView.m_characterID);
        }
    }
}
