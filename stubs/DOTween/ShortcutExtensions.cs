// Small working replacement for DOTween (DG.Tweening) for this project: the Transform shortcuts the
// game uses. Rotations tween Euler angles; RotateMode.Fast takes the shortest way to each angle.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.position, x => target.position = x, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new TweenerCore<Vector3>(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, LerpAnglesFast);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new TweenerCore<Vector3>(() => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration, LerpAnglesFast);
		}

		private static Vector3 LerpAnglesFast(Vector3 a, Vector3 b, float e)
		{
			return new Vector3(a.x + FastDelta(a.x, b.x) * e, a.y + FastDelta(a.y, b.y) * e, a.z + FastDelta(a.z, b.z) * e);
		}

		// As DOTween: an end angle over 360 is wrapped, and a turn of more than 180 degrees goes the other way.
		private static float FastDelta(float start, float end)
		{
			if (end > 360f)
			{
				end %= 360f;
			}
			float delta = end - start;
			float abs = Math.Abs(delta);
			return abs > 180f ? (delta > 0f ? abs - 360f : 360f - abs) : delta;
		}
	}
}
