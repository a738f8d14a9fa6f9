using DG.Tweening;
using TMPro;

namespace CoreFramework
{
	/// <summary>
	/// Null-safe text setters and a counting tween for TextMeshPro labels.
	/// </summary>
	public static class TextExtension
	{
		public static void SafeText(this TMP_Text text, string value)
		{
			if(text != null)
			{
				text.text = value;
			}
		}

		public static void SafeText(this TMP_Text text, string format, params object[] args)
		{
			if(text != null)
			{
				text.text = string.Format(format, args);
			}
		}

		public static void SafeText(this TMP_InputField inputField, string value)
		{
			if(inputField != null)
			{
				inputField.text = value;
			}
		}

		/// <summary>
		/// Counts from 0 up to the target, showing the bare number.
		/// </summary>
		public static Tweener DOCount(this TMP_Text text, int to, float duration)
		{
			return text.DOCount("{0}", 0, to, duration);
		}

		/// <summary>
		/// Counts from one value to another, writing each step through format as {0}.
		/// </summary>
		public static Tweener DOCount(this TMP_Text text, string format, int from, int to, float duration)
		{
			int value = from;
			return DOTween.To(() => value, (int x) =>
				{
					value = x;
					text.SafeText(format, x);
				}, to, duration);
		}
	}
}
