/*
 * Lets callers switch an object on or off with no null check first.
 */
using UnityEngine;

namespace CoreFramework
{
	public static class GameObjectExtension
	{
		public static void SafeSetActive(this GameObject gameObject, bool active)
		{
			if(gameObject != null)
			{
				gameObject.SetActive(active);
			}
		}
	}
}
