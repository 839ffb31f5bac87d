/*
 * Wraps RollbackManager to snapshot an install directory before changes and put it back
 * afterwards. A backup is made only when the directory exists and has entries. Restore makes the
 * directory's files match the backup, and DeleteBackup discards the snapshot while ignoring IO and
 * access errors.
 */
namespace PRILAVEL.SetupStub.Services;

public sealed class RollbackIntegrationService(RollbackManager rollbackManager)
{
    /// <summary>
    /// A missing or empty directory yields null, meaning there is nothing to back up and so nothing
    /// to restore.
    /// </summary>
    public string? CreateBackup(string installDirectory) => HasExistingInstallation(installDirectory)
        ? rollbackManager.CreateBackup(installDirectory)
        : null;

    public static bool HasExistingInstallation(string installDirectory) =>
        Directory.Exists(installDirectory) && Directory.EnumerateFileSystemEntries(installDirectory).Any();

    public void Restore(string backupDirectory, string installDirectory)
    {
        if (!Directory.Exists(backupDirectory)) return;
        Directory.CreateDirectory(installDirectory);

        // The first pass deletes files that are absent from the backup, such as ones a failed
        // install added. A file that cannot be deleted stays, and folders emptied by this pass are
        // not removed.
        foreach (var file in Directory.GetFiles(installDirectory, "*", SearchOption.AllDirectories))
        {
            var relativePath = Path.GetRelativePath(installDirectory, file);
            if (File.Exists(Path.Combine(backupDirectory, relativePath))) continue;
            try { File.Delete(file); } catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        }

        // The second pass copies every backed-up file back over the install, recreating subfolders
        // as needed. Copy errors here propagate to the caller.
        foreach (var file in Directory.GetFiles(backupDirectory, "*", SearchOption.AllDirectories))
        {
            var relativePath = Path.GetRelativePath(backupDirectory, file);
            var target = Path.Combine(installDirectory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target, overwrite: true);
        }
    }

    public void DeleteBackup(string backupDirectory)
    {
        if (string.IsNullOrWhiteSpace(backupDirectory) || !Directory.Exists(backupDirectory)) return;
        try { Directory.Delete(backupDirectory, recursive: true); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
    }
}
