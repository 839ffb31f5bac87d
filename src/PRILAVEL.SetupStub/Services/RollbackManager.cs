/*
 * Copies an install directory recursively into a fresh, uniquely named folder under the temp path
 * and returns that folder. If copying fails, the partial copy is deleted and the original
 * exception is rethrown.
 */
namespace PRILAVEL.SetupStub.Services;

public sealed class RollbackManager
{
    public string CreateBackup(string installDirectory)
    {
        var backupDir = Path.Combine(Path.GetTempPath(), "PRILAVEL.Setup", $"Backup_{Guid.NewGuid():N}");
        try { CopyDirectory(installDirectory, backupDir); }
        catch
        {
            try { if (Directory.Exists(backupDir)) Directory.Delete(backupDir, recursive: true); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
            throw;
        }
        return backupDir;
    }

    private static void CopyDirectory(string source, string destination)
    {
        var sourceDir = new DirectoryInfo(source);
        Directory.CreateDirectory(destination);

        foreach (var file in sourceDir.GetFiles())
        {
            // CopyTo does not overwrite, which cannot conflict here because the destination tree
            // is new for each backup.
            file.CopyTo(Path.Combine(destination, file.Name));
        }

        foreach (var subDir in sourceDir.GetDirectories())
        {
            CopyDirectory(subDir.FullName, Path.Combine(destination, subDir.Name));
        }
    }
}
