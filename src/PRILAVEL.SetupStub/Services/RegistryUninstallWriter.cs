/*
 * Creates or reopens a package's uninstall registry key, in the hive picked by the per-user flag,
 * and fills in the values Windows lists for installed programs.
 */
using PRILAVEL.Packager.Domain.Packaging;

namespace PRILAVEL.SetupStub.Services;

public sealed class RegistryUninstallWriter
{
    /// <summary>
    /// Writes the Add/Remove Programs entry under the key that UninstallRegistryCleaner deletes.
    /// </summary>
    public void Register(string name, string version, string publisher, string installDirectory, string uninstallerPath, string iconPath, long estimatedSizeBytes, bool perUser)
    {
        // CreateSubKey opens the key if it already exists, so a reinstall overwrites these values
        // in place.
        using var key = InstallLocations.UninstallHive(perUser).CreateSubKey(
            $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{PackageRules.ToSafeName(name)}");
        key.SetValue("DisplayName", name);
        key.SetValue("DisplayVersion", version);
        key.SetValue("Publisher", publisher);
        key.SetValue("InstallLocation", installDirectory);
        key.SetValue("UninstallString", $"\"{uninstallerPath}\"");
        key.SetValue("DisplayIcon", iconPath);
        // EstimatedSize is a DWORD in kilobytes.
        key.SetValue("EstimatedSize", (int)Math.Min(estimatedSizeBytes / 1024, int.MaxValue), Microsoft.Win32.RegistryValueKind.DWord);
    }
}
