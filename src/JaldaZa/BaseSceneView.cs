/*
 * Base classes for a scene's controller and its view. The controller gets the audio, input and
 * scene services once, at construction, and is paired with a view whose OnBackTapped raises
 * OnBackRequested. A subclass calls RegisterBackButton to send both that view event and the input
 * service's back listener to one callback. By default that callback plays a click and leaves the
 * scene, and disposal removes the default callback again.
 */
using UnityEngine;
using System;
using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
    public abstract class SceneController : Controller
    {
        private SceneView                   m_sceneView                     = null;

        protected AudioService              m_audioService                  = null;
        protected InputService              m_inputService                  = null; 
        protected SceneService              m_sceneService                  = null;

        /// <summary>
        /// Empty means back unloads the current scene; any other value is the scene ID to switch to
        /// instead.
        /// </summary>
        protected string                    m_exitSceneID                   = string.Empty;

        public SceneController(LocalDirector localDirector, SceneView sceneView, string exitSceneID = "") : base(localDirector)
        {
            m_sceneView = sceneView;
            m_exitSceneID = exitSceneID;

            m_audioService = GlobalDirector.Service<AudioService>();
            m_inputService = GlobalDirector.Service<InputService>();
            m_sceneService = GlobalDirector.Service<SceneService>();
        }

        /// <summary>
        /// Removes only the default OnBackButtonRequest handler, so a custom callback passed to
        /// RegisterBackButton stays subscribed.
        /// </summary>
        public override void OnDispose()
        {
            UnregisterBackButton();
        }

        public void SetExitScene(string exitSceneID)
        {
            m_exitSceneID = exitSceneID;
        }

        protected void RegisterBackButton()
        {
            RegisterBackButton(OnBackButtonRequest);
        }

        /// <summary>
        /// The same delegate is added in two places, so unregistering must pass an equal delegate
        /// to remove both; calling this twice adds it to the view event twice.
        /// </summary>
        protected void RegisterBackButton(Action callback)
        {
            m_sceneView.OnBackRequested += callback;
            m_inputService.AddBackButtonListener(callback);
        }

        protected void UnregisterBackButton()
        {
            UnregisterBackButton(OnBackButtonRequest);
        }

        protected void UnregisterBackButton(Action callback)
        {
            m_sceneView.OnBackRequested -= callback;
            m_inputService.RemoveBackButtonListener(callback);
        }

        protected virtual void OnBackButtonRequest()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

            if (m_exitSceneID == string.Empty)
            {
                m_sceneService.UnloadScene(null);
            }
            else
            {
                m_sceneService.SwitchToScene(m_exitSceneID, null);
            }
        }
    }

    public abstract class SceneView : MonoBehaviour
    {
        public event Action         OnBackRequested;

        public void OnBackTapped()
        {
            OnBackRequested.SafeInvoke();
        }
    }
}
