using UnityEngine;

namespace CoreFramework
{
	public static class VectorExtension
	{
		/// <summary>
		/// Reads the vector as the range x..y, bounds included.
		/// </summary>
		public static bool Contains(this Vector2 range, float value)
		{
			return range.x <= value && value <= range.y;
		}
	}
}
