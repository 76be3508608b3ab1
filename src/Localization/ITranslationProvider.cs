/*
 * Looks up a translated object for a text key and lists the available cultures.
 */
using System.Collections.Generic;
using System.Globalization;

namespace ObnoTec.Localization
{
	public interface ITranslationProvider
	{
		object Translate(string key);

		IEnumerable<CultureInfo> Languages { get; }
	}
}
