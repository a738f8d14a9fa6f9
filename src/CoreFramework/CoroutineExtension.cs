using UnityEngine;

namespace CoreFramework
{
	public static class CoroutineExtension
	{
		/// <summary>
		/// Stops a coroutine started through GlobalDirector.ExecuteCoroutine. Null or finished
		/// coroutines are ignored, so dispose paths can call it unconditionally.
		/// </summary>
		public static void Stop(this Coroutine coroutine)
		{
			if(coroutine != null)
			{
				GlobalDirector.StopExecutingCoroutine(coroutine);
			}
		}
	}
}
