using System.Collections.Generic;

using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// List helpers. List&lt;T&gt; still names the BCL type, because the arity differs.
	/// </summary>
	public static class List
	{
		/// <summary>
		/// The numbers start to start + count - 1, in order.
		/// </summary>
		public static List<int> GenerateSerie(int start, int count)
		{
			var serie = new List<int>(count);
			for(int i = 0; i < count; i++)
			{
				serie.Add(start + i);
			}
			return serie;
		}

		/// <summary>
		/// Removes a random element and returns it.
		/// </summary>
		public static T ExtractRandom<T>(List<T> list)
		{
			int index = Random.Range(0, list.Count);
			T item = list[index];
			list.RemoveAt(index);
			return item;
		}

		/// <summary>
		/// A random element, or the default value for an empty list.
		/// </summary>
		public static T GetRandom<T>(this List<T> list)
		{
			return list.Count > 0 ? list[Random.Range(0, list.Count)] : default(T);
		}

		public static T GetFirst<T>(this List<T> list)
		{
			return list.Count > 0 ? list[0] : default(T);
		}

		public static T GetLast<T>(this List<T> list)
		{
			return list.Count > 0 ? list[list.Count - 1] : default(T);
		}

		public static void AddUnique<T>(this List<T> list, T item)
		{
			if(!list.Contains(item))
			{
				list.Add(item);
			}
		}

		/// <summary>
		/// Shuffles in place (Fisher-Yates).
		/// </summary>
		public static void Shuffle<T>(this List<T> list)
		{
			for(int i = list.Count - 1; i > 0; i--)
			{
				int j = Random.Range(0, i + 1);
				T item = list[i];
				list[i] = list[j];
				list[j] = item;
			}
		}
	}
}
