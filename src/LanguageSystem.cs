/*
 * Picks the app's Language from the operating system UI culture. The culture is cloned once into a
 * static field and reduced to its two-letter ISO language name. That name is matched against each
 * enum member's Code(), and English is the fallback.
 */
using System.Globalization;
using System.Linq;
using System;

namespace SYNCROOM;

internal static class LanguageExtension
{
    /// <summary>
    /// Members without a mapping here get an empty code.
    /// </summary>
    internal static string Code(this Language language) => language switch
    {
        Language.English => "en",
        Language.Japanese => "ja",
        Language.Korean => "ko",
        _ => string.Empty,
    };

}

internal class LanguageSystem
{
    internal readonly Language Language;

    private static CultureInfo? CloneSystemUICulture()
    {
        try
        {
            // Clones the current UI culture; any exception, or a clone that is not a CultureInfo,
            // leaves null.
            return CultureInfo.CurrentUICulture.Clone() as CultureInfo;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Static initializer, so the culture is captured once when the type is first used.
    /// </summary>
    internal static readonly CultureInfo? SystemUICulture = CloneSystemUICulture();

    internal static string SystemLanguageCode => SystemUICulture?.TwoLetterISOLanguageName ?? string.Empty;

    internal static Language DefaultLanguage => Language.English;

    internal LanguageSystem()
    {
        Language = ValueOrDefault(LanguageSystem.SystemLanguageCode);
    }

    /// <summary>
    /// Example: a system culture of ja-JP has the language name "ja" and gives Japanese. "fr"
    /// matches no member, so First throws and the catch returns English.
    /// </summary>
    internal static Language ValueOrDefault(string code)
    {
        try
        {
            return Enum.GetValues(typeof(Language)).OfType<Language>().First(language => language.Code() == code);
        }
        catch
        {
            return DefaultLanguage;
        }
    }
}
