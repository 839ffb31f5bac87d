/*
 * Builds an InstallationContext by combining the package manifest's values with the caller's
 * directory, shortcut and run choices, plus the current UI language code.
 */
using PRILAVEL.SetupStub.Localization;
using PRILAVEL.SetupStub.Models;

namespace PRILAVEL.SetupStub.Services;

public sealed class InstallationContextFactory
{
    public InstallationContext Create(PackageData package, string installDirectory, bool desktopShortcut, bool startMenuShortcut, bool runAfterInstall)
    {
        var manifest = package.Manifest;
        return new InstallationContext
        {
            Package = package,
            InstallDirectory = installDirectory,
            DesktopShortcut = desktopShortcut,
            StartMenuShortcut = startMenuShortcut,
            RunAfterInstall = runAfterInstall,
            ApplicationName = manifest.AppName,
            MainExecutable = manifest.MainExecutable.Replace('/', '\\'),
            Version = manifest.Version,
            Publisher = manifest.Publisher,
            IconFile = manifest.IconFile?.Replace('/', '\\'),
            EnableRollback = manifest.EnableRollback,
            RegisterUninstaller = manifest.RegisterUninstaller,
            PerUser = manifest.PerUser,
            Language = Loc.Instance.Current.Code
        };
    }
}
