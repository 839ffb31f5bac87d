/*
 * Flattens a PackageProject into the single metadata record embedded in a package, which
 * PackageManifestSerializer turns into JSON and PackageManifestValidator checks. Create trims the
 * string fields and copies the flags as they are. It takes the icon path, archive hash and build
 * time from its caller rather than from the project. The validator rejects any FormatVersion other
 * than CurrentFormatVersion, so a manifest written under another layout number fails to load.
 */
using PRILAVEL.Packager.Domain.Entities;

namespace PRILAVEL.Packager.Domain.Packaging;

/// <summary>
/// Paket dosyasına gömülen meta veriler.
/// </summary>
public sealed class PackageManifest
{
    public const int CurrentFormatVersion = 1;
    /// <summary>
    /// IsSafeRelativePath accepts both entry names because they are not rooted and '.prilavel' is
    /// not a '..' segment.
    /// </summary>
    public const string IconEntryName = ".prilavel/icon.ico";
    public const string UninstallerEntryName = ".prilavel/Uninstall.exe";

    /// <summary>
    /// A JSON document that lacks this property keeps this default and so still passes the
    /// validator's format check.
    /// </summary>
    public int FormatVersion { get; set; } = CurrentFormatVersion;
    public string AppName { get; set; } = string.Empty;
    public string Version { get; set; } = "1.0.0";
    public string Publisher { get; set; } = string.Empty;
    public string MainExecutable { get; set; } = string.Empty;
    public string? IconFile { get; set; }
    public string DefaultInstallPath { get; set; } = string.Empty;
    public bool PerUser { get; set; }
    public bool DesktopShortcut { get; set; }
    public bool StartMenuShortcut { get; set; }
    public bool SilentInstallSupported { get; set; } = true;
    public bool EnableRollback { get; set; } = true;
    public bool RegisterUninstaller { get; set; } = true;
    public bool RunAfterInstall { get; set; }

    /// <summary>
    /// Kurulum arşivinin SHA256 özeti (onaltılık). Bütünlük doğrulaması için.
    /// </summary>
    public string? ArchiveSha256 { get; set; }
    public DateTimeOffset BuildDateUtc { get; set; }

    /// <summary>
    /// Precondition: the nested Metadata strings and DefaultInstallDirectory must be non-null,
    /// because Create calls Trim on each. Create does not check archiveSha256; Validate rejects it
    /// unless it is exactly 64 hex digits.
    /// </summary>
    public static PackageManifest Create(
        PackageProject project,
        string? iconFile,
        string archiveSha256,
        DateTimeOffset buildDateUtc)
    {
        ArgumentNullException.ThrowIfNull(project);

        return new PackageManifest
        {
            AppName = project.Metadata.AppName.Trim(),
            Version = project.Metadata.Version.Trim(),
            Publisher = project.Metadata.Publisher.Trim(),
            MainExecutable = project.Metadata.MainExecutable.Trim(),
            IconFile = iconFile,
            DefaultInstallPath = project.InstallerConfiguration.DefaultInstallDirectory.Trim(),
            PerUser = project.InstallerConfiguration.PerUser,
            SilentInstallSupported = project.InstallerConfiguration.SilentInstallSupported,
            EnableRollback = project.InstallerConfiguration.EnableRollback,
            RegisterUninstaller = project.InstallerConfiguration.RegisterUninstaller,
            RunAfterInstall = project.InstallerConfiguration.RunAfterInstall,
            DesktopShortcut = project.ShortcutConfiguration.DesktopShortcut,
            StartMenuShortcut = project.ShortcutConfiguration.StartMenuShortcut,
            ArchiveSha256 = archiveSha256,
            BuildDateUtc = buildDateUtc
        };
    }
}
