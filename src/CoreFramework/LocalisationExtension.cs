namespace CoreFramework
{
	/// <summary>
	/// Localised text of a key, formatted with the arguments when there are any. A key with no
	/// text comes back as the key.
	/// </summary>
	public static class LocalisationExtension
	{
		public static string Localise(this string key, string category = LocalisationService.k_categoryFramework, params object[] args)
		{
			return Format(GlobalDirector.Service<LocalisationService>().GetText(category, key), args);
		}

		public static string LocaliseGame(this string key, params object[] args)
		{
			return Localise(key, LocalisationService.k_categoryGame, args);
		}

		public static string LocaliseGameRandom(this string key, params object[] args)
		{
			return Format(GlobalDirector.Service<LocalisationService>().GetRandomGameText(key), args);
		}

		private static string Format(string text, object[] args)
		{
			// Without arguments the text is left as it is, so a format can be fetched and filled later.
			return (args != null && args.Length > 0) ? string.Format(text, args) : text;
		}
	}
}
