/*
 * Creates, checks and deletes .lnk shortcuts in the desktop and Start menu folders, named after
 * the application's safe name. The perUser flag picks the per-user or all-users folder. Creation
 * goes through the WScript.Shell COM object via dynamic calls. Creation, the existence checks and
 * removal all share one path rule, so an application name maps to one fixed shortcut path per
 * folder.
 */
using PRILAVEL.Packager.Domain.Packaging;

namespace PRILAVEL.SetupStub.Services;
public sealed class ShortcutBuilder
{
    public void CreateDesktopShortcut(string targetExe, string applicationName, string? iconPath, bool perUser) =>
        CreateShortcut(InstallLocations.DesktopFolder(perUser), targetExe, applicationName, iconPath);
    public void CreateStartMenuShortcut(string targetExe, string applicationName, string? iconPath, bool perUser) =>
        CreateShortcut(InstallLocations.StartMenuFolder(perUser), targetExe, applicationName, iconPath);

    public bool HasDesktopShortcut(string applicationName, bool perUser) =>
        File.Exists(GetShortcutPath(InstallLocations.DesktopFolder(perUser), applicationName));
    public bool HasStartMenuShortcut(string applicationName, bool perUser) =>
        File.Exists(GetShortcutPath(InstallLocations.StartMenuFolder(perUser), applicationName));

    /// <summary>
    /// Missing shortcuts are skipped, and an IO or access error on one folder does not stop removal
    /// from the other.
    /// </summary>
    public void RemoveShortcuts(string applicationName, bool perUser)
    {
        foreach (var folder in new[] { InstallLocations.DesktopFolder(perUser), InstallLocations.StartMenuFolder(perUser) })
        {
            var path = GetShortcutPath(folder, applicationName);
            try { if (File.Exists(path)) File.Delete(path); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        }
    }

    private static string GetShortcutPath(string folder, string applicationName) =>
        Path.Combine(folder, PackageRules.ToSafeName(applicationName) + ".lnk");

    private static void CreateShortcut(string folder, string targetExe, string applicationName, string? iconPath)
    {
        // Makes sure the target folder exists before the shortcut is saved into it.
        Directory.CreateDirectory(folder);
        var shellType = Type.GetTypeFromProgID("WScript.Shell") ?? throw new InvalidOperationException("The WScript.Shell COM object was not found.");
        dynamic shell = Activator.CreateInstance(shellType)!;
        // The shell returns a link object for this path, and nothing is written to disk until
        // Save.
        dynamic shortcut = shell.CreateShortcut(GetShortcutPath(folder, applicationName));
        shortcut.TargetPath = targetExe;
        // The working directory is the executable's folder, so relative paths the app uses resolve
        // from its install location.
        shortcut.WorkingDirectory = Path.GetDirectoryName(targetExe) ?? string.Empty;
        // The icon is set only when the file exists; otherwise the shortcut keeps the target's own
        // icon.
        if (!string.IsNullOrWhiteSpace(iconPath) && File.Exists(iconPath)) shortcut.IconLocation = iconPath;
        shortcut.Save();
    }
}
