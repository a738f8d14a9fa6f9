using System;

namespace CoreFramework
{
	public static class RandomUtils
	{
		/// <summary>
		/// Any value of the enum, sentinels such as Undefined included.
		/// </summary>
		public static T RandomEnum<T>() where T : struct, Enum
		{
			var values = (T[])Enum.GetValues(typeof(T));
			return values[UnityEngine.Random.Range(0, values.Length)];
		}
	}
}
