/*
 * Copies the uninstaller into the install directory and writes a JSON descriptor next to it. The
 * descriptor records the installation settings and the file list. That list merges files named by
 * a previous descriptor with the files just installed, so entries from earlier installs stay
 * listed after an upgrade.
 */
using PRILAVEL.Packager.Domain.Packaging;
using PRILAVEL.SetupStub.Models;
using System.IO;
using System.Text.Json;

namespace PRILAVEL.SetupStub.Services;

public sealed class UninstallerBuilder
{
    public const string UninstallerFileName = PackageLayout.InstalledUninstallerFileName;
    public const string InfoFileName = PackageLayout.UninstallInfoFileName;
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    public async Task CreateAsync(InstallationContext context, InstalledFiles installed, string uninstallerSource, CancellationToken cancellationToken = default)
    {
        // This check fails early with the file path before anything is written to the install
        // directory.
        if (!File.Exists(uninstallerSource))
        {
            throw new FileNotFoundException("The uninstaller could not be created: Uninstall.exe was not found in the package. Rebuild Setup.exe with the current PRILAVEL Packager.", uninstallerSource);
        }
        var uninstallerPath = Path.Combine(context.InstallDirectory, UninstallerFileName);
        // The copy overwrites any uninstaller already there. The token only stops the copy if
        // cancellation happens before the task starts.
        await Task.Run(() => File.Copy(uninstallerSource, uninstallerPath, true), cancellationToken);

        var infoPath = Path.Combine(context.InstallDirectory, InfoFileName);
        var info = new UninstallInfo
        {
            InstallDirectory = context.InstallDirectory,
            ApplicationName = context.ApplicationName,
            MainExecutable = context.MainExecutable,
            Version = context.Version,
            Language = context.Language,
            PerUser = context.PerUser
        };

        // The set compares paths case-insensitively, so the same file listed by an old and a new
        // install is kept once.
        var files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (File.Exists(infoPath))
        {
            try
            {
                var previous = JsonSerializer.Deserialize<UninstallInfo>(await File.ReadAllTextAsync(infoPath, cancellationToken), JsonOptions);
                if (previous != null)
                {
                    foreach (var old in previous.Files) files.Add(old);
                }
            }
            catch (JsonException)
            {
                // A corrupt previous descriptor is replaced entirely by the verified new package content.
            }
        }
        // New entries are added after the previous ones, and duplicates are ignored.
        foreach (var file in installed.Files) files.Add(file);
        // The uninstaller and the descriptor are removed from the list so the file list never
        // includes them. Only entries equal to the bare file names are removed.
        files.Remove(UninstallerFileName);
        files.Remove(InfoFileName);
        // Sorting gives the same descriptor content regardless of the order in which the merged
        // entries were added.
        info.Files = files.OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
        await File.WriteAllTextAsync(infoPath, JsonSerializer.Serialize(info, JsonOptions), cancellationToken);
    }
}
