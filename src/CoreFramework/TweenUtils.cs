using DG.Tweening;

namespace CoreFramework
{
	/// <summary>
	/// Tween is written in full because CoreFramework.Tween is a namespace.
	/// </summary>
	public static class TweenUtils
	{
		/// <summary>
		/// Kills the tween, completing it first when asked. Null, completed and killed tweens are
		/// ignored.
		/// </summary>
		public static void Stop(this DG.Tweening.Tween tween, bool complete = false)
		{
			if(tween != null && tween.IsActive())
			{
				tween.Kill(complete);
			}
		}
	}
}
