using PRILAVEL.Packager.Domain.Packaging;
using PRILAVEL.SetupStub.Localization;

namespace PRILAVEL.SetupStub.Services;

public sealed class InstallPathValidator
{
    /// <summary>
    /// The manifest's default folder with its variables expanded, plus a folder named after the
    /// application, e.g. "%ProgramFiles%" gives "C:\Program Files\App".
    /// </summary>
    public string GetDefaultPath(PackageManifest manifest) => Path.Combine(
        Environment.ExpandEnvironmentVariables(manifest.DefaultInstallPath),
        PackageRules.ToSafeName(manifest.AppName));

    /// <summary>
    /// Returns the full path; an empty or relative path throws an ArgumentException whose message
    /// is shown to the user.
    /// </summary>
    public string Validate(string? path)
    {
        var expanded = Environment.ExpandEnvironmentVariables(path ?? string.Empty).Trim();
        if (expanded.Length == 0)
            throw new ArgumentException(Loc.T("error.pathEmpty"));
        if (!Path.IsPathFullyQualified(expanded))
            throw new ArgumentException(Loc.T("error.pathNotAbsolute"));
        return Path.GetFullPath(expanded);
    }
}
