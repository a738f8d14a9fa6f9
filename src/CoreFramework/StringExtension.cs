using System;

namespace CoreFramework
{
	public static class StringExtension
	{
		public static string FormatString(this string format, params object[] args)
		{
			return string.Format(format, args);
		}

		/// <summary>
		/// URL-encodes the string, spaces as %20.
		/// </summary>
		public static string FormatURL(this string text)
		{
			return Uri.EscapeDataString(text);
		}
	}
}
