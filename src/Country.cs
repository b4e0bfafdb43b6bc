/*
 * Picks the app's Country from the operating system region. The region is read once into a static
 * field, reduced to its two-letter code, and matched against each enum member's Code(); a missing
 * region or an unmatched code falls back to Japan.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Globalization;
using System;

namespace SYNCROOM;

internal static class CountryExtension
{
    /// <summary>
    /// Members without a mapping here get an empty code.
    /// </summary>
    internal static string Code(this Country country) => country switch
    {
        Country.Japan => "JP",
        Country.Korea => "KR",
        _ => string.Empty,
    };
}

internal class CountrySystem
{
    internal readonly Country Country;

    private static RegionInfo? CloneSystemRegion()
    {
        try
        {
            // Builds a fresh RegionInfo from the current region's two-letter name; an
            // ArgumentException from the constructor yields null.
            return new RegionInfo(RegionInfo.CurrentRegion.TwoLetterISORegionName);
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    /// <summary>
    /// Static initializer, so the region is captured once when the type is first used.
    /// </summary>
    internal static readonly RegionInfo? SystemRegion = CloneSystemRegion();

    internal static string SystemRegionCode => SystemRegion?.TwoLetterISORegionName ?? string.Empty;

    internal static Country DefaultCountry => Country.Japan;

    internal CountrySystem()
    {
        Country = ValueOrDefault(SystemRegionCode);
    }

    /// <summary>
    /// Scans the enum members for the first whose Code() equals the argument. Example: "KR" gives
    /// Korea, while "US" matches nothing, so First throws and the catch returns Japan.
    /// </summary>
    internal static Country ValueOrDefault(string code)
    {
        try
        {
            return Enum.GetValues(typeof(Country)).OfType<Country>().First(country => country.Code() == code);
        }
        catch
        {
            return DefaultCountry;
        }
    }
}
