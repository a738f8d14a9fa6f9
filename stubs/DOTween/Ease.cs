// Small working replacement for DOTween (DG.Tweening) for this project: the ease types and their
// Penner formulas (only the eases the game uses, plus the default OutQuad).

namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		OutQuad,
		OutBack,
		OutBounce,
		InOutBounce
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum RotateMode
	{
		Fast
	}

	internal static class EaseManager
	{
		private const float k_backOvershoot = 1.70158f;

		/// <summary>Eased value for the normalised time t (0 to 1).</summary>
		public static float Evaluate(Ease ease, float t)
		{
			// Every ease ends exactly on 1, so the end value is set exactly.
			if (t >= 1f)
			{
				return 1f;
			}
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((k_backOvershoot + 1f) * t + k_backOvershoot) + 1f;
				case Ease.OutBounce:
					return BounceOut(t);
				case Ease.InOutBounce:
					return t < 0.5f ? (1f - BounceOut(1f - t * 2f)) * 0.5f : BounceOut(t * 2f - 1f) * 0.5f + 0.5f;
				default:
					return -t * (t - 2f);
			}
		}

		private static float BounceOut(float t)
		{
			if (t < 1f / 2.75f)
			{
				return 7.5625f * t * t;
			}
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
