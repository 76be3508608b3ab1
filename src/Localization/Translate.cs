namespace ObnoTec.Localization
{
	/// <summary>
	/// Looks up translated text through the provider that the application hands in.
	/// </summary>
	public static class Translate
	{
		public static ITranslationProvider Provider { get; set; }

		/// <summary>
		/// The text for the key, or null where no provider is set or it has no text for the key.
		/// </summary>
		public static string String(string key)
		{
			return Provider?.Translate(key)?.ToString();
		}
	}
}
