using PRILAVEL.SetupStub.Localization;

namespace PRILAVEL.SetupStub.Services;

public sealed class InstallationWorkflow(
    UacBootstrapper uacBootstrapper,
    PackageExtractor packageExtractor,
    RollbackIntegrationService rollbackService,
    FileInstaller fileInstaller,
    ShortcutIntegrationService shortcutService,
    UninstallerIntegrationService uninstallerService,
    UninstallRegistrationService registrationService,
    UninstallRegistryCleaner registryCleaner,
    LoggingService logger)
{
    /// <summary>
    /// Installs the package into context.InstallDirectory. Percents follow the progress page's
    /// steps: files below 70, shortcuts from 70, registry from 85, finishing from 95. On a failure
    /// with rollback enabled, what this run wrote is removed and an earlier installation restored
    /// before the exception is rethrown.
    /// </summary>
    public async Task InstallAsync(InstallationContext context, Action<int, string> progress, CancellationToken cancellationToken = default)
    {
        // Per-user installs skip elevation. All-users installs must have administrator rights
        // before anything is extracted or written.
        if (!context.PerUser)
            uacBootstrapper.EnsureAdministrator();

        progress(0, Loc.T("progress.step.files"));
        using var extracted = await packageExtractor.ExtractAsync(context.Package, cancellationToken);
        // Null when the payload has no uninstaller; the registry step then passes an empty path.
        var uninstallerSource = UninstallerIntegrationService.TakeFromPayload(extracted.PayloadDirectory);
        // Null when rollback is off or there is no earlier installation to keep.
        var backup = context.EnableRollback ? rollbackService.CreateBackup(context.InstallDirectory) : null;
        // Records each file this run writes, so rollback removes exactly those and the uninstaller
        // can list them.
        var installed = new InstalledFiles();
        try
        {
            await fileInstaller.InstallAsync(
                extracted.PayloadDirectory,
                context.InstallDirectory,
                installed,
                fraction => progress((int)(fraction * 69), Loc.T("progress.step.files")),
                cancellationToken);

            if (context.DesktopShortcut || context.StartMenuShortcut)
            {
                progress(70, Loc.T("progress.step.shortcuts"));
                // Shortcut work runs on an STA thread rather than whatever thread this async
                // method resumes on.
                await StaThread.RunAsync(() => shortcutService.CreateShortcuts(context));
            }

            if (context.RegisterUninstaller)
            {
                progress(85, Loc.T("progress.step.registry"));
                await uninstallerService.CreateAsync(context, installed, uninstallerSource ?? string.Empty, cancellationToken);
                registrationService.Register(context, installed.TotalBytes);
            }

            progress(95, Loc.T("progress.step.finishing"));
            logger.Info("Kurulum tamamlandı: " + context.InstallDirectory);
        }
        catch (Exception exception)
        {
            logger.Error("Kurulum başarısız: " + exception.Message);
            if (context.EnableRollback)
            {
                // The new files are removed before the backup is restored, so the restored files
                // are not deleted afterwards.
                fileInstaller.Remove(installed, context.InstallDirectory);
                if (backup != null)
                {
                    rollbackService.Restore(backup, context.InstallDirectory);
                }
                else
                {
                    // With no backup there is nothing earlier to restore, so shortcuts and the
                    // uninstall entry this run may have made are removed directly.
                    shortcutService.RemoveShortcuts(context.ApplicationName, context.PerUser);
                    if (context.RegisterUninstaller)
                        registryCleaner.Remove(context.ApplicationName, context.PerUser);
                }
            }
            // Rethrows with the original stack trace.
            throw;
        }
        finally
        {
            // Runs on both success and failure, and after any restore.
            if (backup != null)
                rollbackService.DeleteBackup(backup);
        }
    }
}
