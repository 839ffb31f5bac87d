/*
 * Works out the uninstaller and icon paths inside the install directory and passes them, with the
 * application details, to the registry writer. When the context has no IconFile, the main
 * executable is used as the icon.
 */
using System.IO;

namespace PRILAVEL.SetupStub.Services;

public sealed class UninstallRegistrationService
{
    private readonly RegistryUninstallWriter _registryWriter;

    public UninstallRegistrationService(RegistryUninstallWriter registryWriter)
    {
        _registryWriter = registryWriter;
    }

    public void Register(InstallationContext context, long estimatedSizeBytes)
    {
        var uninstaller = Path.Combine(context.InstallDirectory, UninstallerBuilder.UninstallerFileName);
        var icon = context.IconFile == null
            ? Path.Combine(context.InstallDirectory, context.MainExecutable)
            : Path.Combine(context.InstallDirectory, context.IconFile);
        _registryWriter.Register(context.ApplicationName, context.Version, context.Publisher, context.InstallDirectory, uninstaller, icon, estimatedSizeBytes, context.PerUser);
    }
}
