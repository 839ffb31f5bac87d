using System.IO;
using PRILAVEL.Packager.Domain.Packaging;

namespace PRILAVEL.SetupStub.Services;

public sealed class UninstallerIntegrationService
{
    private readonly UninstallerBuilder _builder;

    public UninstallerIntegrationService(UninstallerBuilder builder)
    {
        _builder = builder;
    }

    /// <summary>
    /// Moves the packaged uninstaller out of the payload directory into its parent directory.
    /// </summary>
    public static string? TakeFromPayload(string payloadDirectory)
    {
        // The packaged uninstaller sits under ".prilavel" inside the payload.
        var payloadFile = Path.Combine(payloadDirectory, PackageManifest.UninstallerEntryName.Replace('/', '\\'));
        if (!File.Exists(payloadFile))
        {
            return null;
        }
        // Trailing separators are trimmed first; otherwise GetDirectoryName would return the
        // payload directory itself instead of its parent.
        var parent = Path.GetDirectoryName(payloadDirectory.TrimEnd('\\', '/'))!;
        var taken = Path.Combine(parent, UninstallerBuilder.UninstallerFileName);
        // Overwrite lets a rerun replace an uninstaller left by an earlier attempt.
        File.Move(payloadFile, taken, overwrite: true);
        return taken;
    }

    public Task CreateAsync(InstallationContext context, InstalledFiles installed, string uninstallerSource, CancellationToken cancellationToken = default)
        => _builder.CreateAsync(context, installed, uninstallerSource, cancellationToken);
}
