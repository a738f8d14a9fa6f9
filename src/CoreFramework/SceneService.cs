using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace CoreFramework
{
	/// <summary>
	/// The stack of game scenes: a switch replaces it, an additive load goes on top, an unload
	/// takes the top one off. OnSceneActive tells which scene is now on top: a scene once it has
	/// loaded, or the one beneath after an unload.
	/// </summary>
	public class SceneService : Service
	{
		public event Action<string> OnSceneActive = null;

		private List<string> m_scenes = new List<string>();
		private Dictionary<string, Action> m_loadCallbacks = new Dictionary<string, Action>();

		public override void OnCompleteInitialisation()
		{
			// Scenes loaded straight through the SceneManager are followed as well.
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		public void SwitchToScene(string sceneID, Action callback = null)
		{
			m_loadCallbacks[sceneID] = callback;
			SceneManager.LoadScene(sceneID, LoadSceneMode.Single);
		}

		public void LoadSceneAdditively(string sceneID, Action callback = null)
		{
			m_loadCallbacks[sceneID] = callback;
			SceneManager.LoadScene(sceneID, LoadSceneMode.Additive);
		}

		public void UnloadScene(Action callback)
		{
			string sceneID = GetActiveScene();
			m_scenes.Remove(sceneID);
			SceneManager.UnloadSceneAsync(sceneID).completed += (operation) =>
			{
				string activeScene = GetActiveScene();
				SceneManager.SetActiveScene(SceneManager.GetSceneByName(activeScene));
				OnSceneActive.SafeInvoke(activeScene);
				callback.SafeInvoke();
			};
		}

		public string GetActiveScene()
		{
			return m_scenes.Count > 0 ? m_scenes[m_scenes.Count - 1] : SceneManager.GetActiveScene().name;
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				m_scenes.Clear();
			}
			m_scenes.Add(scene.name);
			SceneManager.SetActiveScene(scene);

			Action callback = null;
			m_loadCallbacks.TryGetValue(scene.name, out callback);
			m_loadCallbacks.Remove(scene.name);

			OnSceneActive.SafeInvoke(scene.name);
			callback.SafeInvoke();
		}
	}
}
