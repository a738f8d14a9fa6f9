// Small working replacement for DOTween (DG.Tweening) for this project: tween control. As in
// DOTween, a null tween is ignored, and a tween inside a sequence is controlled by its sequence.
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.m_sequenceParent == null && !t.m_isKilled && !t.m_isComplete)
			{
				t.m_isPlaying = true;
			}
			return t;
		}

		/// <summary>True completes the tween first (end values and OnComplete), unless it loops forever.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.m_sequenceParent != null)
			{
				return;
			}
			if (complete)
			{
				t.DoComplete();
			}
			t.m_isKilled = true;
			t.m_isPlaying = false;
		}

		public static bool IsActive(this Tween t)
		{
			return t != null && t.IsActiveInternal;
		}
	}
}
