/*
 * Reads and builds the setup command line. Switches are matched whole and case-insensitively, and
 * named values come from the first matching name=value argument. Quote escapes arguments so that
 * an elevated relaunch passes them through the Windows command-line parser unchanged.
 */
using System.Text;

namespace PRILAVEL.SetupStub.Services;
public sealed class StartupArgumentProcessor
{
    public const string ElevatedSwitch = "/ELEVATED";
    public const string UpdateSwitch = "/UPDATE";
    public bool IsSilentMode(string[] args) => HasSwitch(args, "/VERYSILENT") || HasSwitch(args, "/SILENT");
    public bool IsElevatedRelaunch(string[] args) => HasSwitch(args, ElevatedSwitch);
    public bool IsUpdateMode(string[] args) => HasSwitch(args, UpdateSwitch);
    public string? GetValue(string[] args, string name)
    {
        var prefix = name + "=";
        foreach (var arg in args)
        {
            // The first match wins, and surrounding spaces and quotes are trimmed, so /dir="C:\My
            // App" yields C:\My App. Because the prefix includes "=", /DIR never matches /DIRX=.
            if (arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return arg[prefix.Length..].Trim().Trim('"');
        }
        return null;
    }

    public string BuildElevatedArguments(IEnumerable<string> args) =>
        string.Join(' ', args.Select(Quote).Append(ElevatedSwitch));

    public static string Quote(string argument)
    {
        // Non-empty arguments without spaces, tabs or quotes pass through as they are; an empty
        // argument becomes "".
        if (argument.Length > 0 && argument.IndexOfAny([' ', '\t', '"']) < 0) return argument;
        var builder = new StringBuilder("\"");
        var backslashes = 0;
        foreach (var character in argument)
        {
            if (character == '\\') { backslashes++; continue; }
            // Backslashes stay single unless a quote follows, in which case they are doubled and
            // one more escapes the quote. For example, a\"b becomes "a\\\"b".
            builder.Append('\\', character == '"' ? backslashes * 2 + 1 : backslashes);
            builder.Append(character);
            backslashes = 0;
        }
        // Trailing backslashes are doubled so they cannot escape the closing quote; for example,
        // C:\Dir\ becomes "C:\Dir\\".
        builder.Append('\\', backslashes * 2);
        builder.Append('"');
        return builder.ToString();
    }

    private static bool HasSwitch(string[] args, string name) => args.Any(arg => arg.Equals(name, StringComparison.OrdinalIgnoreCase));
}
