/*
 * A mutable settings bag carrying what one installation run uses. It holds the target directory,
 * the manifest-derived application details, the shortcut and run-after choices, the rollback and
 * uninstaller flags, per-user mode, the UI language and the package itself.
 */
using PRILAVEL.SetupStub.Models;
using PRILAVEL.Packager.Domain.Packaging;

namespace PRILAVEL.SetupStub.Services;

public sealed class InstallationContext
{
    public string InstallDirectory { get; set; } = string.Empty;
    public string ApplicationName { get; set; } = string.Empty;
    public string MainExecutable { get; set; } = string.Empty;
    public bool DesktopShortcut { get; set; }
    public bool StartMenuShortcut { get; set; }
    public bool RunAfterInstall { get; set; }
    public string Version { get; set; } = "1.0.0";
    public string Publisher { get; set; } = string.Empty;
    public string? IconFile { get; set; }
    public bool EnableRollback { get; set; } = true;
    public bool RegisterUninstaller { get; set; } = true;
    public bool PerUser { get; set; }
    public string Language { get; set; } = string.Empty;
    /// <summary>
    /// Declared non-null but starts as null; InstallationContextFactory.Create assigns it.
    /// </summary>
    public PackageData Package { get; set; } = null!;
}
