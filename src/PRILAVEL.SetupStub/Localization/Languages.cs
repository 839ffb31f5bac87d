/*
 * A fixed catalogue of selectable languages, with lookups that turn a loose culture code into one
 * of its entries. TryGet normalizes the input and then compares it case-insensitively against each
 * Code. Get falls back to English. Resolve falls back to the operating-system UI language first
 * and then to English through FromSystem. Normalization cuts any region, so "pt_BR" and "pt-PT"
 * both find Portuguese.
 */
using System.Globalization;

namespace PRILAVEL.SetupStub.Localization;

/// <summary>The full set of selectable languages.</summary>
public static class Languages
{
    /// <summary>
    /// The FlagPath of each entry uses its Flag value as a file name, so Flag can differ from Code
    /// where the image is named differently.
    /// </summary>
    public static IReadOnlyList<Language> All { get; } =
    [
        new("ak", "Akan", "Akan", "ak"),
        new("sq", "Shqip", "Albanian", "sq"),
        new("ar", "العربية", "Arabic", "ar", IsRightToLeft: true),
        new("hy", "Հայերեն", "Armenian", "hy"),
        new("az", "Azərbaycan dili", "Azerbaijani", "az"),
        new("be", "Беларуская", "Belarusian", "be"),
        new("bn", "বাংলা", "Bengali", "bd"),
        new("bs", "Bosanski", "Bosnian", "bs"),
        new("bg", "Български", "Bulgarian", "bg"),
        new("my", "မြန်မာ", "Burmese", "mm"),
        new("ca", "Català", "Catalan", "ca"),
        new("zh", "中文", "Chinese", "zh"),
        new("cnr", "Crnogorski", "Montenegrin", "cnr"),
        new("hr", "Hrvatski", "Croatian", "hr"),
        new("cs", "Čeština", "Czech", "cs"),
        new("da", "Dansk", "Danish", "da"),
        new("nl", "Nederlands", "Dutch", "nl"),
        new("en", "English", "English", "en"),
        new("et", "Eesti", "Estonian", "et"),
        new("fil", "Filipino", "Filipino", "fil"),
        new("fi", "Suomi", "Finnish", "fi"),
        new("fr", "Français", "French", "fr"),
        new("ka", "ქართული", "Georgian", "ka"),
        new("de", "Deutsch", "German", "de"),
        new("el", "Ελληνικά", "Greek", "el"),
        new("gn", "Avañe’ẽ", "Guarani", "gn"),
        new("ha", "Harshen Hausa", "Hausa", "ha"),
        new("he", "עברית", "Hebrew", "he", IsRightToLeft: true),
        new("hi", "हिन्दी", "Hindi", "hi"),
        new("hu", "Magyar", "Hungarian", "hu"),
        new("is", "Íslenska", "Icelandic", "is"),
        new("id", "Bahasa Indonesia", "Indonesian", "id"),
        new("ga", "Gaeilge", "Irish", "ie"),
        new("it", "Italiano", "Italian", "it"),
        new("ja", "日本語", "Japanese", "ja"),
        new("jv", "Basa Jawa", "Javanese", "jv"),
        new("kk", "Қазақша", "Kazakh", "kz"),
        new("km", "ខ្មែរ", "Khmer", "kh"),
        new("ko", "한국어", "Korean", "ko"),
        new("ky", "Кыргызча", "Kyrgyz", "kg"),
        new("lv", "Latviešu", "Latvian", "lv"),
        new("lt", "Lietuvių", "Lithuanian", "lt"),
        new("lb", "Lëtzebuergesch", "Luxembourgish", "lb"),
        new("mk", "Македонски", "Macedonian", "mk"),
        new("ms", "Bahasa Melayu", "Malay", "ms"),
        new("mt", "Malti", "Maltese", "mt"),
        new("mi", "Māori", "Maori", "mi"),
        new("mn", "Монгол", "Mongolian", "mn"),
        new("ne", "नेपाली", "Nepali", "np"),
        new("nb", "Norsk", "Norwegian", "no"),
        new("ps", "پښتو", "Pashto", "ps", IsRightToLeft: true),
        new("fa", "فارسی", "Persian", "fa", IsRightToLeft: true),
        new("pl", "Polski", "Polish", "pl"),
        new("pt", "Português", "Portuguese", "pt"),
        new("ro", "Română", "Romanian", "ro"),
        new("rm", "Rumantsch", "Romansh", "rm"),
        new("ru", "Русский", "Russian", "ru"),
        new("sr", "Srpski", "Serbian", "rs"),
        new("sk", "Slovenčina", "Slovak", "sk"),
        new("sl", "Slovenščina", "Slovenian", "si"),
        new("es", "Español", "Spanish", "es"),
        new("sv", "Svenska", "Swedish", "se"),
        new("th", "ไทย", "Thai", "th"),
        new("tr", "Türkçe", "Turkish", "tr"),
        new("tk", "Türkmençe", "Turkmen", "tm"),
        new("uk", "Українська", "Ukrainian", "ua"),
        new("ur", "اردو", "Urdu", "pk", IsRightToLeft: true),
        new("uz", "Oʻzbekcha", "Uzbek", "uz"),
        new("vi", "Tiếng Việt", "Vietnamese", "vn"),
        new("zu", "isiZulu", "Zulu", "zu"),
    ];

    public const string FallbackCode = "en";
    /// <summary>
    /// This initializer depends on All being declared above it, because static properties
    /// initialize in text order. If the "en" entry were removed, First would throw and the type
    /// would fail to initialize.
    /// </summary>
    private static Language English { get; } = All.First(language => language.Code == FallbackCode);

    public static bool TryGet(string? code, out Language language)
    {
        var normalized = Normalize(code);
        foreach (var candidate in All)
        {
            // The scan is linear, which is fine for about seventy entries. An input that
            // normalizes to "" never matches, because every Code in All is non-empty.
            if (candidate.Code.Equals(normalized, StringComparison.OrdinalIgnoreCase))
            {
                language = candidate;
                return true;
            }
        }
        // The out value must be assigned even on failure, so callers must test the return value
        // before using language.
        language = null!;
        return false;
    }

    public static Language Get(string? code) => TryGet(code, out var language) ? language : English;

    /// <summary>Resolves a configured language, falling back to the operating-system language.</summary>
    public static Language Resolve(string? code)
        => TryGet(code, out var language) ? language : FromSystem();

    /// <summary>
    /// This reads the two-letter ISO name of CultureInfo.CurrentUICulture. A UI language that is
    /// not in the list yields English.
    /// </summary>
    public static Language FromSystem()
        => TryGet(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, out var language)
            ? language
            : English;

    private static string Normalize(string? code)
    {
        // A null, empty or whitespace-only code becomes "", which matches no entry, so callers
        // fall back.
        if (string.IsNullOrWhiteSpace(code)) return string.Empty;
        var value = code.Trim().Replace('_', '-');
        var separator = value.IndexOf('-');
        // Only a separator after the first character cuts the region. "en-US" becomes "en", but
        // "-en" stays "-en" and matches nothing.
        if (separator > 0) value = value[..separator];
        var lower = value.ToLowerInvariant();
        // Norwegian codes "no" and "nn" are folded onto the catalogue's single "nb" entry.
        return lower is "no" or "nn" ? "nb" : lower;
    }
}
