using System.Globalization;
using UnityEngine;

namespace CrossPromoSystem
{
    /// <summary>
    /// Turns Application.systemLanguage into the upper-case two-letter code that keys the promo
    /// list, for example "EN" for English.
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// Empty when the language has no code, so AdInfoLoader falls back to its default.
        /// </summary>
        public static string GetLanguageCode()
        {
            var language = Application.systemLanguage.ToString();

            foreach (var culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if (culture.EnglishName == language)
                    return culture.TwoLetterISOLanguageName.ToUpper();
            }

            return string.Empty;
        }
    }
}
