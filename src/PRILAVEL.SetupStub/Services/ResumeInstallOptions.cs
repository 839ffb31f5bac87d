/*
 * Carries the user's install choices across an elevated relaunch. ToArguments writes them as a
 * command line that starts with the elevated switch. TryParse rebuilds them from the relaunched
 * process's arguments and returns null unless that switch, a non-blank directory and both shortcut
 * values are present.
 */
namespace PRILAVEL.SetupStub.Services;
public sealed record ResumeInstallOptions(
    string InstallDirectory,
    bool DesktopShortcut,
    bool StartMenuShortcut,
    string Language)
{
    public string ToArguments() => string.Join(' ',
        StartupArgumentProcessor.ElevatedSwitch,
        StartupArgumentProcessor.Quote("/DIR=" + InstallDirectory),
        "/DESKTOP=" + (DesktopShortcut ? "1" : "0"),
        "/STARTMENU=" + (StartMenuShortcut ? "1" : "0"),
        "/LANG=" + Language);

    /// <summary>
    /// Any shortcut value other than "1" reads as false, and a missing /LANG becomes an empty
    /// string.
    /// </summary>
    public static ResumeInstallOptions? TryParse(string[] args, StartupArgumentProcessor arguments)
    {
        if (!arguments.IsElevatedRelaunch(args)) return null;
        var directory = arguments.GetValue(args, "/DIR");
        var desktop = arguments.GetValue(args, "/DESKTOP");
        var startMenu = arguments.GetValue(args, "/STARTMENU");
        if (string.IsNullOrWhiteSpace(directory) || desktop is null || startMenu is null) return null;
        return new ResumeInstallOptions(directory, desktop == "1", startMenu == "1",
            arguments.GetValue(args, "/LANG") ?? string.Empty);
    }

}
