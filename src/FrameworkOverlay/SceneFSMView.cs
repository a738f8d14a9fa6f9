/*
 * Scene-level FSM view that adds a back action. Initialise fetches the AudioService before running
 * the base initialisation, so the service is already set when a subclass's InitialiseInternal
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using CoreFramework;

namespace FrameworkOverlay
{
    public abstract class SceneFSMView : FSMView
    {
        // Events
        public event System.Action OnBackRequested = null;

        // Variables (protected)
        protected AudioService m_audioService = null;

        // FSMView methods
        public override void Initialise()
        {
            m_audioService = GlobalDirector.Service<AudioService>();

            base.Initialise();
        }

        // Public methods
        public void OnBackTapped()
        {
            // Needs Initialise to have run first, since m_audioService is only assigned there; the
            // sound plays before back listeners are notified.
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

            OnBackRequested.SafeInvoke();
        }
    }
}
