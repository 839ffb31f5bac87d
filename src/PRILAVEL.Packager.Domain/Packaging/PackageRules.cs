/*
 * Shared string checks for manifest fields, plus a sanitizer that turns any text into a usable
 * file name.
 */
namespace PRILAVEL.Packager.Domain.Packaging;

public static class PackageRules
{
    public const int MaxAppNameLength = 100;

    public static bool IsValidAppName(string name)
    {
        if (string.IsNullOrWhiteSpace(name)) return false;
        if (name.Length > MaxAppNameLength) return false;
        // Rejects leading or trailing whitespace and a trailing dot, so " App" and "App." fail
        // although neither contains an invalid character.
        if (name != name.Trim() || name.EndsWith('.')) return false;

        return name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
    }

    /// <summary>
    /// Input is trimmed before parsing, so " 1.2 " passes; a single part such as "1" fails.
    /// </summary>
    public static bool IsValidVersion(string version) =>
        System.Version.TryParse(version?.Trim(), out _);

    public static bool IsValidSha256(string? hash) =>
        hash is { Length: 64 } && hash.All(Uri.IsHexDigit);

    public static bool IsSafeRelativePath(string path)
    {
        if (string.IsNullOrWhiteSpace(path)) return false;
        if (System.IO.Path.IsPathRooted(path)) return false;
        if (path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0) return false;

        // Both separators are split on, so a '..' segment is caught in either style: "a\..\b"
        // fails, while "a..b" passes.
        foreach (var segment in path.Split('/', '\\'))
        {
            if (segment == "..") return false;
        }

        return true;
    }

    /// <summary>
    /// Each invalid character becomes '_', then the result is trimmed and trailing dots are
    /// dropped; "..." ends empty and yields "Application".
    /// </summary>
    public static string ToSafeName(string name)
    {
        var invalid = System.IO.Path.GetInvalidFileNameChars();
        var sanitized = new string((name ?? string.Empty)
            .Select(c => Array.IndexOf(invalid, c) >= 0 ? '_' : c)
            .ToArray())
            .Trim()
            .TrimEnd('.');

        return sanitized.Length > 0 ? sanitized : "Application";
    }
}
