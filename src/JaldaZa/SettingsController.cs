/*
 * Controller for the settings screen. At construction it fills the view with the player ID, app
 * version and current mute states, then registers Idle state callbacks with the inherited state
 * machine. Entering Idle subscribes the back button and the view's music, sound, support and
 * rating events, and leaving Idle removes the same handlers. Each entry must be matched by an
 * exit, or the handlers are subscribed twice.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;

namespace JaldaZa
{
    public sealed class SettingsController : SceneFSMController
    {
        private const string        k_stateIdle                  = "Idle";

        private const string        k_supportEmail               = "gamesupport@studio.example";
        /// <summary>
        /// Support opens a mail link made of the support address, a subject and an empty body.
        /// </summary>
        private const string        k_supportURLFormat           = "mailto:{0}?subject={1}&body={2}";
        private const string        k_supportSubjectFormat       = "{0} Support - Version: {1} - UserID: {2}";

        private SettingsView        m_view                          = null;
        private LoginService        m_loginService                  = null;
        private RatingService       m_ratingService                 = null;

        public SettingsController(LocalDirector localDirector, SettingsView view) : base(localDirector, view)
        {
            m_view = view;
            m_loginService = GlobalDirector.Service<LoginService>();
            m_ratingService = GlobalDirector.Service<RatingService>();

            m_view.SetPlayfabID(m_loginService.m_playFabID);
            m_view.SetVersion(Application.version);
            m_view.SetMusicMuted(m_audioService.MusicMuted);
            m_view.SetSFXMuted(m_audioService.SFXMuted);

            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);
        }

        public override void OnDispose()
        {
            base.OnDispose();
        }

        private void EnterStateIdle()
        {
            RegisterBackButton();
            m_view.OnMusicRequested += OnMusicRequested;
            m_view.OnSFXRequested += OnSFXRequested;
            m_view.OnSupportRequested += OnSupportRequested;
            m_view.OnRateRequested += OnRateRequested;
        }

        private void OnRateRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            m_ratingService.ForceRating();
        }

        private void OnSupportRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

            string playfabID = m_loginService.m_playFabID;
            string name = GameSettings.Instance().GetGameData().m_name;

            // The subject is built from the game name, Application.version and the login player
            // ID, in that order, then passed through FormatURL, as is the empty body, before both
            // go into the mailto link that is opened.
            string subject = (k_supportSubjectFormat.FormatString(name, Application.version, playfabID)).FormatURL();
            string body = string.Empty.FormatURL();

            string url = string.Format(k_supportURLFormat, k_supportEmail, subject, body);

            Application.OpenURL(url);
        }

        /// <summary>
        /// muted comes straight from the view toggle's isOn, so a toggle that is on means the
        /// channel is muted.
        /// </summary>
        private void OnMusicRequested(bool muted)
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            m_audioService.SetMusicMuted(muted);
        }

        private void OnSFXRequested(bool muted)
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            m_audioService.SetSFXMuted(muted);
        }

        private void ExitStateIdle()
        {
            UnregisterBackButton();
            m_view.OnMusicRequested -= OnMusicRequested;
            m_view.OnSFXRequested -= OnSFXRequested;
            m_view.OnSupportRequested -= OnSupportRequested;
            m_view.OnRateRequested -= OnRateRequested;
        }
    }
}
