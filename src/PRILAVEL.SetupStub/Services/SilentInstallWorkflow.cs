/*
 * Runs an install with no user interface and reports the outcome as an exit code. It returns 2
 * when the package disallows silent installs, 0 on success, and 1 for any logged failure. The
 * directory comes from /DIR or the manifest default. In update mode, the previous install's
 * uninstall record decides scope, shortcuts and language. After installing, it can write the final
 * install directory to the file named by /REPORT.
 */
using System.Text;
using System.Text.Json;
using PRILAVEL.SetupStub.Localization;
using PRILAVEL.SetupStub.Models;

namespace PRILAVEL.SetupStub.Services;

public sealed class SilentInstallWorkflow(
    InstallationWorkflow installationWorkflow,
    InstallationContextFactory contextFactory,
    InstallPathValidator pathValidator,
    ShortcutIntegrationService shortcutService,
    StartupArgumentProcessor arguments,
    LoggingService logger)
{
    public async Task<int> ExecuteAsync(PackageData package, string[] args)
    {
        var manifest = package.Manifest;
        if (!manifest.SilentInstallSupported)
        {
            logger.Warning("Sessiz kurulum bu pakette devre dışı.");
            return 2;
        }

        try
        {
            var installDir = pathValidator.Validate(arguments.GetValue(args, "/DIR") ?? pathValidator.GetDefaultPath(manifest));
            var desktopShortcut = manifest.DesktopShortcut;
            var startMenuShortcut = manifest.StartMenuShortcut;
            if (arguments.IsUpdateMode(args))
            {
                var previous = ReadPreviousInstall(installDir);
                var existingPerUser = previous?.PerUser ?? manifest.PerUser;
                // When an all-users install is updated by a per-user package, the old directory is
                // swapped for the per-user default, and both paths are logged.
                if (manifest.PerUser && previous is { PerUser: false })
                {
                    var allUsersDirectory = installDir;
                    installDir = pathValidator.Validate(pathValidator.GetDefaultPath(manifest));
                    logger.Info("Kullanıcı başına kuruluma geçiş: " + allUsersDirectory + " -> " + installDir);
                }

                // In update mode, shortcuts follow what exists now in the old install's scope
                // instead of the manifest defaults. A user who deleted the desktop shortcut
                // therefore does not get it back.
                desktopShortcut = shortcutService.HasDesktopShortcut(manifest.AppName, existingPerUser);
                startMenuShortcut = shortcutService.HasStartMenuShortcut(manifest.AppName, existingPerUser);
                // The stored language is applied only when /LANG was not given on the command
                // line.
                if (arguments.GetValue(args, "/LANG") is null && !string.IsNullOrWhiteSpace(previous?.Language))
                    Loc.Instance.SetLanguage(previous.Language);
                logger.Info("Uygulama içi güncelleme: " + manifest.Version + " -> " + installDir);
            }

            var context = contextFactory.Create(package, installDir, desktopShortcut, startMenuShortcut, false);
            // Task.Run moves the install off the caller's thread. Progress callbacks are discarded
            // and the install cannot be cancelled.
            await Task.Run(() => installationWorkflow.InstallAsync(context, delegate { }, CancellationToken.None));
            // The report is written only after a successful install. A report failure only logs a
            // warning, and the method still returns 0.
            WriteReport(arguments.GetValue(args, "/REPORT"), context.InstallDirectory);
            return 0;
        }
        catch (Exception ex)
        {
            logger.Error("Sessiz kurulum başarısız: " + ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// Returns null when there is no record file or it cannot be read or parsed, and the caller
    /// then falls back to the manifest's scope.
    /// </summary>
    private UninstallInfo? ReadPreviousInstall(string installDirectory)
    {
        var path = Path.Combine(installDirectory, UninstallerBuilder.InfoFileName);
        try
        {
            return File.Exists(path)
                ? JsonSerializer.Deserialize<UninstallInfo>(File.ReadAllText(path))
                : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            logger.Warning("Önceki kurulumun kaydı okunamadı: " + ex.Message);
            return null;
        }
    }

    private void WriteReport(string? reportPath, string installDirectory)
    {
        if (string.IsNullOrWhiteSpace(reportPath)) return;
        // Writes UTF-8 without a byte order mark, so a reading script gets the bare path.
        try { File.WriteAllText(reportPath, installDirectory, new UTF8Encoding(false)); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException)
        { logger.Warning("Kurulum yeri bildirilemedi: " + ex.Message); }
    }
}
