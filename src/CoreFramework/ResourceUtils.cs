using UnityEngine;

namespace CoreFramework
{
	public static class ResourceUtils
	{
		/// <summary>
		/// Instantiates the prefab at the Resources path under parent, named name when given.
		/// Returns null when the resource is missing.
		/// </summary>
		public static GameObject LoadAndInstantiateGameObject(this string path, Transform parent = null, string name = null)
		{
			GameObject prefab = Load<GameObject>(path);
			if(prefab == null)
			{
				return null;
			}

			GameObject instance = Object.Instantiate(prefab, parent, false);
			if(name != null)
			{
				instance.name = name;
			}
			return instance;
		}

		public static GameObject LoadAndInstantiateGameObject(this string path, string name)
		{
			return LoadAndInstantiateGameObject(path, null, name);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Resources.Load<T>(path);
		}
	}
}
