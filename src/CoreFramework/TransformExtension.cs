using System.Collections.Generic;

using UnityEngine;

namespace CoreFramework
{
	public static class TransformExtension
	{
		/// <summary>
		/// The T of each active direct child, in sibling order. Children without a T are skipped.
		/// </summary>
		public static List<T> ActiveChildren<T>(this Transform transform) where T : Component
		{
			var children = new List<T>();
			for(int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if(child.gameObject.activeSelf)
				{
					T component = child.GetComponent<T>();
					if(component != null)
					{
						children.Add(component);
					}
				}
			}
			return children;
		}

		/// <summary>
		/// Depth-first search of the descendants for the first one with that name, or null.
		/// </summary>
		public static Transform FindFirst(this Transform transform, string name)
		{
			for(int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if(child.name == name)
				{
					return child;
				}

				Transform found = child.FindFirst(name);
				if(found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// True when the transform's world rect overlaps screenRect at all.
		/// </summary>
		public static bool IsVisibleWithin(this RectTransform transform, Rect screenRect)
		{
			var corners = new Vector3[4];
			transform.GetWorldCorners(corners);
			// Corner 0 is bottom-left and corner 2 top-right.
			return corners[2].x > screenRect.xMin && corners[0].x < screenRect.xMax &&
				corners[2].y > screenRect.yMin && corners[0].y < screenRect.yMax;
		}
	}
}
