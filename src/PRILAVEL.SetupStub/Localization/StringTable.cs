/*
 * Builds an immutable pair of dictionaries from embedded flat JSON resources. The first is the
 * requested language and the second is always English. Get looks in the requested language first,
 * then in English, and finally returns the key itself. Format fills placeholders in the looked-up
 * template but returns the template unchanged when the placeholders do not fit the arguments.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace PRILAVEL.SetupStub.Localization;

/// <summary>Immutable flat-JSON string table with fallback; unknown formatting is returned raw.</summary>
public sealed class StringTable
{
    private readonly Dictionary<string, string> _current;
    private readonly Dictionary<string, string> _fallback;

    private StringTable(Dictionary<string, string> current, Dictionary<string, string> fallback)
    {
        _current = current;
        _fallback = fallback;
    }

    public static StringTable Load(Assembly assembly, string resourcePrefix, string languageCode)
    {
        var fallback = Read(assembly, resourcePrefix, "en");
        // For English, both fields point to the same dictionary, so the resource is read only
        // once.
        var current = languageCode.Equals("en", StringComparison.OrdinalIgnoreCase)
            ? fallback
            : Read(assembly, resourcePrefix, languageCode);
        return new StringTable(current, fallback);
    }

    public string Get(string key)
    {
        if (_current.TryGetValue(key, out var value) || _fallback.TryGetValue(key, out value))
        {
            return value;
        }
        // A missing key renders visibly instead of throwing into the UI layer.
        return key;
    }

    public string Format(string key, params object[] arguments)
    {
        var template = Get(key);
        try
        {
            // For example, "{0} files" with argument 3 gives "3 files". A template that uses {1}
            // with a single argument throws FormatException and is shown raw instead.
            return string.Format(CultureInfo.CurrentCulture, template, arguments);
        }
        catch (FormatException)
        {
            return template;
        }
    }

    private static Dictionary<string, string> Read(Assembly assembly, string prefix, string code)
    {
        var values = new Dictionary<string, string>(StringComparer.Ordinal);
        // With prefix "Locales.setup" and code "de", the resource name is "Locales.setup.de.json".
        // A missing resource gives an empty table, so every lookup falls back.
        using var stream = assembly.GetManifestResourceStream($"{prefix}.{code}.json");
        if (stream == null)
        {
            return values;
        }
        // Malformed JSON makes Parse throw, and that exception is not caught here.
        using var document = JsonDocument.Parse(stream);
        foreach (var property in document.RootElement.EnumerateObject())
        {
            // Values that are not strings are skipped. A repeated property name keeps its last
            // value.
            if (property.Value.ValueKind == JsonValueKind.String)
            {
                values[property.Name] = property.Value.GetString() ?? string.Empty;
            }
        }
        return values;
    }
}
