using System;
using System.Globalization;
using System.Threading;
using ElteNex.Data;

[assembly: Xamarin.Forms.Dependency(typeof(ElteNex.Droid.Localize))]
namespace ElteNex.Droid
{
    /// <summary>
    /// Maps the Android locale to a .NET CultureInfo and falls back to English.
    /// </summary>
    public class Localize : ILocalize
    {
        public void SetLocale(CultureInfo ci)
        {
            // Changes only the calling thread; other threads keep their culture.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            var netLanguage = "en";
            var androidLocale = Java.Util.Locale.Default; // user's preferred locale
            // Java writes locales as "en_US" while .NET expects "en-US". For example, "in_ID"
            // becomes "in-ID" and then "id-ID".
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));
            CultureInfo ci = null;
            try
            {
                // Throws CultureNotFoundException for names .NET does not know, which triggers the
                // fallbacks below.
                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                // this gets called if we couldn't find a supported Android culture. In this case we will return a default culture
                // you should add additional logic here if you want to return something else. This only really returns an english as a default.
                try
                {
                    // Java uses different language codes, so we need to iterate over supported cultures to see if we find a match.
                    ci = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(netLanguage)));
                }
                catch (CultureNotFoundException)
                {
                    // if we STILL can't find the culture, give up and return English
                    ci = new CultureInfo("en");
                }
            }
            return ci;
        }

        /// <summary>
        /// Maps the named used on Android systems to the corresponding .NET name
        /// </summary>
        string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            //certain languages need to be converted to CultureInfo equivalent
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    netLanguage = "de-CH"; // closest supported
                    break;
                    // add more application-specific cases here (if required)
                    // ONLY use cultures that have been tested and known to work
            }
            return netLanguage;
        }

        /// <summary>
        /// Android->Dotnet language fallback sometimes go beyond locale identifiers
        /// </summary>
        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
            // Only "gsw" is remapped. Any other language code passes through unchanged and may
            // still fail, which leads to "en".
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
                    // add more application-specific cases here (if required)
                    // ONLY use cultures that have been tested and known to work
            }
            return netLanguage;
        }
    }
}
