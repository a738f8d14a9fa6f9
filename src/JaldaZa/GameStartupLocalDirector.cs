/*
 * Startup scene director that plays an intro animation, shows a connecting popup and moves to the
 * main menu once connected. The inherited startup sequence resumes only from the intro's
 * completion callback, after the popup is queued, and later hooks update that popup's text and
 * dismiss it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using FrameworkOverlay;

namespace JaldaZa
{
    public class GameStartupLocalDirector : StartupLocalDirector
    {
        // Constants (private)
        private const string k_animationIntro = "Intro";

        // Variables (serialised)
        [SerializeField] private Animator m_animator = null;

        // Variables (private)
        private LocalNotificationService m_localNotificationService = null;
        private CoreFramework.PopupService m_popupService = null;
        private AudioService m_audioService = null;
        private PopupConnecting m_popupConnecting = null;

        // StartupLocalDirector methods
        protected override void StartInitialisedState()
        {
            m_localNotificationService = CoreFramework.GlobalDirector.Service<LocalNotificationService>();
            m_popupService = CoreFramework.GlobalDirector.Service<CoreFramework.PopupService>();
            m_audioService = CoreFramework.GlobalDirector.Service<AudioService>();
            // base.StartInitialisedState is called inside this callback rather than before
            // PlayAnimation, so the inherited startup steps wait until the Intro clip finishes and
            // m_popupConnecting has been assigned.
            CoreFramework.AnimatorExtension.PlayAnimation(m_animator, k_animationIntro, () => {
                // The as cast yields null if the queued popup's view is not a PopupConnecting;
                // SetBodyText and RequestDismiss later use this reference.
                m_popupConnecting = m_popupService.QueuePopup(CoreFramework.PopupIdentifiers.k_popupGameConnecting) as PopupConnecting;
                base.StartInitialisedState();
            });
        }

        protected override void OnSuccessfullyConnected()
        {
            base.OnSuccessfullyConnected();
            m_audioService.PlayMusicFade(AudioIdentifiers.k_musicMenu);
            // The connecting popup is asked to dismiss before the scene change starts.
            m_popupConnecting.RequestDismiss();
            TransitionToMainMenu();
        }

        protected override void OnLanguageLoaded()
        {
            base.OnLanguageLoaded();
            // The body text is looked up in the framework table, not the game table used by
            // GameTextIdentifiers.
            m_popupConnecting.SetBodyText(m_localisationService.GetFrameworkText("PopupConnecting"));
            m_localNotificationService.ScheduleAppRetention();
        }

        // Private methods
        private void TransitionToMainMenu()
        {
            // LoadScene in its default single mode unloads the currently loaded scenes, this one
            // included.
            SceneManager.LoadScene(SceneIdentifiers.k_mainMenu);
        }
    }
}
