// Stands in for Unity's UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode). Loads and unloads
// run at the start of the next EngineLoop.Step, from the scenes registered with EngineLoop.RegisterScene.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal EngineLoop.SceneData m_data;
		internal Scene(EngineLoop.SceneData data) { m_data = data; }

		public string name { get { return m_data?.name; } }
		public bool isLoaded { get { return m_data != null && m_data.loaded; } }
		public int handle { get { return m_data?.GetHashCode() ?? 0; } }
		/// <summary>
		/// An invalid scene gives an empty array in this stub; Unity throws an ArgumentException
		/// for a scene that is not valid or not loaded.
		/// </summary>
		public GameObject[] GetRootGameObjects() { return m_data == null ? new GameObject[0] : EngineLoop.Roots(m_data).ToArray(); }

		public static bool operator ==(Scene a, Scene b) { return ReferenceEquals(a.m_data, b.m_data); }
		public static bool operator !=(Scene a, Scene b) { return !(a == b); }
		public override bool Equals(object other) { return other is Scene s && s == this; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return new Scene(EngineLoop.s_active); }
		public static Scene GetSceneByName(string name) { return new Scene(EngineLoop.s_scenes.Find(s => s.name == name)); }

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			EngineLoop.s_active = scene.m_data;
			return true;
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.QueueScene(sceneName, mode, false); }
		public static AsyncOperation UnloadSceneAsync(string sceneName) { return EngineLoop.QueueScene(sceneName, LoadSceneMode.Single, true); }

		internal static void RaiseLoaded(Scene s, LoadSceneMode mode) { sceneLoaded?.Invoke(s, mode); }
		internal static void ClearEvents() { sceneLoaded = null; }
	}
}
