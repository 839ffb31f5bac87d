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
    /// before the exception is rethrown; shortcuts and the registry entry are removed only when this
    /// run got as far as writing them.
    /// </summary>
    public async Task InstallAsync(InstallationContext context, Action<int, string> progress, CancellationToken cancellationToken = default)
    {
        if (!context.PerUser)
            uacBootstrapper.EnsureAdministrator();

        progress(0, Loc.T("progress.step.files"));
        using var extracted = await packageExtractor.ExtractAsync(context.Package, cancellationToken);
        var uninstallerSource = UninstallerIntegrationService.TakeFromPayload(extracted.PayloadDirectory);
        // Null when rollback is off or there is no earlier installation to keep.
        var backup = context.EnableRollback ? rollbackService.CreateBackup(context.InstallDirectory) : null;
        var installed = new InstalledFiles();
        var shortcutsWritten = false;
        var registryWritten = false;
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
                shortcutsWritten = true;
                await StaThread.RunAsync(() => shortcutService.CreateShortcuts(context));
            }

            if (context.RegisterUninstaller)
            {
                progress(85, Loc.T("progress.step.registry"));
                // Listed so that rollback removes them too; the builder leaves them out of uninstall.json.
                installed.Files.AddRange([UninstallerBuilder.UninstallerFileName, UninstallerBuilder.InfoFileName]);
                await uninstallerService.CreateAsync(context, installed, uninstallerSource ?? string.Empty, cancellationToken);
                registryWritten = true;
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
                fileInstaller.Remove(installed, context.InstallDirectory);
                if (backup != null)
                {
                    rollbackService.Restore(backup, context.InstallDirectory);
                }
                else
                {
                    if (shortcutsWritten)
                        shortcutService.RemoveShortcuts(context.ApplicationName, context.PerUser);
                    if (registryWritten)
                        registryCleaner.Remove(context.ApplicationName, context.PerUser);
                }
            }
            throw;
        }
        finally
        {
            if (backup != null)
                rollbackService.DeleteBackup(backup);
        }
    }
}
