using System;
using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// JaldaZa.SceneController's back-button and exit-scene behaviour over an animator-driven
	/// FSMController. The view's back tap and the device back button both go to one callback,
	/// which unloads this scene when the exit scene is empty, or else switches to it.
	/// </summary>
	public abstract class SceneFSMController : FSMController
	{
		private SceneFSMView m_sceneView = null;

		protected AudioService m_audioService = null;
		protected InputService m_inputService = null;
		protected SceneService m_sceneService = null;

		protected string m_exitSceneID = string.Empty;

		protected SceneFSMController(LocalDirector localDirector, SceneFSMView sceneView, string exitSceneID = "") : base(localDirector, sceneView)
		{
			m_sceneView = sceneView;
			m_exitSceneID = exitSceneID;

			m_audioService = GlobalDirector.Service<AudioService>();
			m_inputService = GlobalDirector.Service<InputService>();
			m_sceneService = GlobalDirector.Service<SceneService>();
		}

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
}
