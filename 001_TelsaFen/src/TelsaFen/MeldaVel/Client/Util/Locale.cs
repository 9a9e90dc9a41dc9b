using System.Globalization;

namespace TelsaFen.MeldaVel.Client.Util
{
    /// <summary>
    /// The device language as a two-letter code ("en" when the system reports none).
    /// </summary>
    public static class Locale
    {
        public static string CurrentLocale()
        {
            var culture = CultureInfo.CurrentUICulture;
            return string.IsNullOrEmpty(culture.Name) ? "en" : culture.TwoLetterISOLanguageName;
        }

        public static CultureInfo CurrentCultureInfo()
        {
            return CultureInfo.GetCultureInfo(CurrentLocale());
        }
    }
}
