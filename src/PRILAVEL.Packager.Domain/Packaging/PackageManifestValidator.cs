/*
 * Checks a manifest in a fixed order and throws InvalidDataException at the first broken rule:
 * format version, app name, version, main executable, checksum, then icon. The main executable
 * must be a safe relative path ending in .exe in any letter case. For example, "bin/App.EXE"
 * passes while "../App.exe" fails. A null IconFile is allowed, and Publisher, the install path and
 * the flags are not checked.
 */
namespace PRILAVEL.Packager.Domain.Packaging;

public static class PackageManifestValidator
{
    public static void Validate(PackageManifest manifest)
    {
        ArgumentNullException.ThrowIfNull(manifest);

        if (manifest.FormatVersion != PackageManifest.CurrentFormatVersion)
            throw new InvalidDataException($"Unsupported package format: {manifest.FormatVersion}.");

        if (!PackageRules.IsValidAppName(manifest.AppName))
            throw new InvalidDataException("The application name in the package metadata is invalid.");

        if (!PackageRules.IsValidVersion(manifest.Version))
            throw new InvalidDataException("The version in the package metadata is invalid.");

        if (!PackageRules.IsSafeRelativePath(manifest.MainExecutable) ||
            !manifest.MainExecutable.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidDataException("The main executable path in the package metadata is invalid.");
        }

        if (!PackageRules.IsValidSha256(manifest.ArchiveSha256))
            throw new InvalidDataException("The package checksum in the metadata is missing or invalid.");

        if (manifest.IconFile is not null && !PackageRules.IsSafeRelativePath(manifest.IconFile))
            throw new InvalidDataException("The icon path in the package metadata is invalid.");
    }
}
