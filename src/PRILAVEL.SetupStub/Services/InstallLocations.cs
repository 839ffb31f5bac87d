using Microsoft.Win32;

namespace PRILAVEL.SetupStub.Services;

/// <summary>
/// Where shortcuts and the uninstall entry go: the current user's for a per-user install, all
/// users' otherwise.
/// </summary>
public static class InstallLocations
{
    public static string DesktopFolder(bool perUser) => Environment.GetFolderPath(perUser
        ? Environment.SpecialFolder.DesktopDirectory
        : Environment.SpecialFolder.CommonDesktopDirectory);

    /// <summary>
    /// The Start menu's Programs folder.
    /// </summary>
    public static string StartMenuFolder(bool perUser) => Environment.GetFolderPath(perUser
        ? Environment.SpecialFolder.Programs
        : Environment.SpecialFolder.CommonPrograms);

    public static RegistryKey UninstallHive(bool perUser) => perUser ? Registry.CurrentUser : Registry.LocalMachine;
}
