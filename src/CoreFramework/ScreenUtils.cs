using UnityEngine;

namespace CoreFramework
{
	public static class ScreenUtils
	{
		/// <summary>
		/// Width over height.
		/// </summary>
		public static float GetAspectRatio()
		{
			return (float)Screen.width / Screen.height;
		}

		/// <summary>
		/// The screen in pixels, from the origin.
		/// </summary>
		public static Rect GetRect()
		{
			return new Rect(0f, 0f, Screen.width, Screen.height);
		}
	}
}
