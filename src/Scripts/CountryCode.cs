/*
 * Turns a device's SystemLanguage into a two-letter code for the server requests, using a fixed
 * lookup table. Any language without a row in the table falls back to the code stored under
 * SystemLanguage.Unknown.
 */
using UnityEngine;
using System.Collections.Generic;
 
public static class CountryCode{
    /// <summary>
    /// Several languages share one code: Catalan and Spanish both give "ES", and Chinese,
    /// ChineseSimplified and ChineseTraditional all give "CN". The Unknown row must stay, because
    /// the fallback lookup reads it.
    /// </summary>
    private static readonly Dictionary<SystemLanguage, string> COUTRY_CODES = new Dictionary<SystemLanguage, string>()
    {
        {SystemLanguage.Afrikaans,  "ZA"},
        {SystemLanguage.Arabic,     "SA"},
        {SystemLanguage.Basque,     "US"},
        {SystemLanguage.Belarusian, "BY"},
        {SystemLanguage.Bulgarian,  "BG"},
        {SystemLanguage.Catalan,    "ES"},
        {SystemLanguage.Chinese,    "CN"},
        {SystemLanguage.Czech,      "CZ"},
        {SystemLanguage.Danish,     "DK"},
        {SystemLanguage.Dutch,      "BE"},
        {SystemLanguage.English,    "US"},
        {SystemLanguage.Estonian,   "EE"},
        {SystemLanguage.Faroese,    "FO"},
        {SystemLanguage.Finnish,    "FI"},
        {SystemLanguage.French,     "FR"},
        {SystemLanguage.German,     "DE"},
        {SystemLanguage.Greek,      "GR"},
        {SystemLanguage.Hebrew,     "IL"},
        {SystemLanguage.Hungarian,  "HU"},
        {SystemLanguage.Icelandic,  "IS"},
        {SystemLanguage.Indonesian, "ID"},
        {SystemLanguage.Italian,    "IT"},
        {SystemLanguage.Japanese,   "JP"},
        {SystemLanguage.Korean,     "KR"},
        {SystemLanguage.Latvian,    "LV"},
        {SystemLanguage.Lithuanian, "LT"},
        {SystemLanguage.Norwegian,  "NO"},
        {SystemLanguage.Polish,     "PL"},
        {SystemLanguage.Portuguese, "PT"},
        {SystemLanguage.Romanian, "RO"},
        {SystemLanguage.Russian, "RU"},
        {SystemLanguage.SerboCroatian, "SP"},
        {SystemLanguage.Slovak, "SK"},
        {SystemLanguage.Slovenian, "SI"},
        {SystemLanguage.Spanish, "ES"},
        {SystemLanguage.Swedish, "SE"},
        {SystemLanguage.Thai, "TH"},
        {SystemLanguage.Turkish, "TR"},
        {SystemLanguage.Ukrainian, "UA"},
        {SystemLanguage.Vietnamese, "VN"},
        {SystemLanguage.ChineseSimplified, "CN"},
        {SystemLanguage.ChineseTraditional, "CN"},
        {SystemLanguage.Unknown, "??"}
    };

    /// <summary>
    /// Because this is an extension method, it can be called as
    /// Application.systemLanguage.ToCountryCode() as well as in the static form the callers use.
    /// </summary>
    public static string ToCountryCode (this SystemLanguage language){
        string COUNTRY_CODE;
        if (COUTRY_CODES.TryGetValue(language, out COUNTRY_CODE))
            return COUNTRY_CODE;
        // Reached for any language not in the table, such as Hindi, which returns "??". If the
        // Unknown row were removed, this indexer would throw KeyNotFoundException.
        return COUTRY_CODES[SystemLanguage.Unknown];
    }
}
