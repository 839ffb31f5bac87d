/*
 * Installer options for a packaging request; PackageManifest.Create copies each flag unchanged and
 * trims only DefaultInstallDirectory.
 */
namespace PRILAVEL.Packager.Domain.Entities;

public sealed class InstallerConfiguration
{
    public string DefaultInstallDirectory { get; set; } = "%ProgramFiles%";
    public bool PerUser { get; set; }
    public bool SilentInstallSupported { get; set; } = true;
    public bool EnableRollback { get; set; } = true;
    public bool RegisterUninstaller { get; set; } = true;
    public bool RunAfterInstall { get; set; }
}
