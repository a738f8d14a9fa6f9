// Small working replacement for DOTween (DG.Tweening) for this project: the UI shortcuts the game
// uses (CanvasGroup, Image, RectTransform anchors, ScrollRect).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class DOTweenModuleUI
	{
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration);
		}

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{
			return new TweenerCore<Color>(() => target.color, x => target.color = x, endValue, duration, LerpColor);
		}

		/// <summary>
		/// The end value is passed on unclamped here, while DOTween's own DOFillAmount first clamps
		/// it to the range 0 to 1.
		/// </summary>
		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return DOTween.To(() => target.fillAmount, x => target.fillAmount = x, endValue, duration);
		}

		public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration)
		{
			return DOTween.To(() => target.anchorMax, x => target.anchorMax = x, endValue, duration);
		}

		public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration)
		{
			return DOTween.To(() => target.anchorMin, x => target.anchorMin = x, endValue, duration);
		}

		public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration)
		{
			return DOTween.To(() => target.horizontalNormalizedPosition, x => target.horizontalNormalizedPosition = x, endValue, duration);
		}

		public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
		{
			return DOTween.To(() => target.verticalNormalizedPosition, x => target.verticalNormalizedPosition = x, endValue, duration);
		}

		private static Color LerpColor(Color a, Color b, float e)
		{
			return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
		}
	}
}
