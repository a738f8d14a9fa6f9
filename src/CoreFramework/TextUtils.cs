namespace CoreFramework
{
	public static class TextUtils
	{
		/// <summary>
		/// The amount with group separators, e.g. 12,500.
		/// </summary>
		public static string GetFormattedCurrencyString(int amount)
		{
			return amount.ToString("N0");
		}

		public static string GetNumberString(int number)
		{
			return number.ToString();
		}
	}
}
