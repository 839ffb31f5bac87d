/*
 * Deletes the application's Uninstall registry key, found by its safe name under the hive chosen
 * by perUser. A key that is already gone is not an error.
 */
using PRILAVEL.Packager.Domain.Packaging;
using Microsoft.Win32;

namespace PRILAVEL.SetupStub.Services;

public sealed class UninstallRegistryCleaner
{
    public void Remove(string applicationName, bool perUser)
    {
        var hive = InstallLocations.UninstallHive(perUser);
        hive.DeleteSubKeyTree($@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{PackageRules.ToSafeName(applicationName)}", throwOnMissingSubKey: false);
    }
}
