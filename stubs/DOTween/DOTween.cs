// Small working replacement for DOTween (DG.Tweening) for this project: creates tweens and
// sequences, advances every playing tween once per frame from the engine's frame tick (scaled
// time) and kills them all on EngineLoop.Reset. A tween starts on the first tick after it is made.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		private static readonly List<Tween> s_tweens = new List<Tween>();
		private static bool s_hooked = false;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e);
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return new TweenerCore<int>(getter, setter, endValue, duration, (a, b, e) => (int)System.Math.Round(a + (b - a) * e));
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return new TweenerCore<Vector2>(getter, setter, endValue, duration, LerpVector2);
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3>(getter, setter, endValue, duration, LerpVector3);
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		internal static Vector2 LerpVector2(Vector2 a, Vector2 b, float e)
		{
			return new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
		}

		internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float e)
		{
			return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
		}

		internal static void Add(Tween tween)
		{
			if (!s_hooked)
			{
				s_hooked = true;
				EngineLoop.FrameTick += Tick;
				EngineLoop.OnReset += KillAll;
			}
			s_tweens.Add(tween);
		}

		private static void KillAll()
		{
			foreach (Tween tween in s_tweens)
			{
				tween.m_isKilled = true;
			}
			s_tweens.Clear();
		}

		private static void Tick()
		{
			// Tweens made during this tick wait for the next one.
			Tween[] tweens = s_tweens.ToArray();
			foreach (Tween tween in tweens)
			{
				if (tween.m_sequenceParent == null && !tween.m_isKilled)
				{
					// Like DOTween's safe mode, an error in a setter or callback is logged and only
					// that tween stops.
					try
					{
						tween.Update(Time.deltaTime);
					}
					catch (System.Exception e)
					{
						Debug.LogException(e);
						tween.m_isKilled = true;
					}
				}
			}
			s_tweens.RemoveAll(t => t.m_isKilled || t.m_sequenceParent != null);
		}
	}
}
