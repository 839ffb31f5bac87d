/*
 * Copies every file under a source folder into a target folder, and uninstalls what it copied.
 * While copying, it records each directory it creates, each relative file path and the byte total
 * in an InstalledFiles record. Remove uses the same record: it deletes the listed files, then
 * deletes recorded directories in reverse creation order when they are empty. Each copy goes
 * through the retry policy, and progress is reported as the fraction of files done.
 */
namespace PRILAVEL.SetupStub.Services;

public sealed class FileInstaller
{
    private readonly RetryPolicyService _retryPolicy;

    public FileInstaller(RetryPolicyService retryPolicy)
    {
        _retryPolicy = retryPolicy;
    }

    public async Task InstallAsync(
        string sourceFolder,
        string targetFolder,
        InstalledFiles result,
        Action<double>? onProgress = null,
        CancellationToken cancellationToken = default)
    {
        // Directories that already exist are not recorded, so Remove can only delete directories
        // that this install created.
        EnsureDirectory(targetFolder, result);

        var files = Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories);
        var completed = 0;
        foreach (var file in files)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var relative = Path.GetRelativePath(sourceFolder, file);
            var destination = Path.Combine(targetFolder, relative);
            EnsureDirectory(Path.GetDirectoryName(destination), result);
            // The path is recorded before the copy runs, so a file whose copy ends up failing is
            // still listed for Remove.
            result.Files.Add(relative);

            // Each copy is tried up to 3 times, waiting 500 ms and then 1000 ms between tries.
            await _retryPolicy.ExecuteAsync(() => CopyFileAsync(file, destination, cancellationToken), 3, 500);

            // The size is read from the copied file, after the copy has finished.
            result.TotalBytes += new FileInfo(destination).Length;
            completed++;
            // Progress is files done divided by the total: after 3 of 4 files it reports 0.75.
            // With no files the loop never runs and nothing is reported.
            onProgress?.Invoke(completed / (double)files.Length);
        }
    }

    public void Remove(InstalledFiles installed, string targetFolder)
    {
        foreach (var relativeFile in installed.Files)
        {
            TryDeleteFile(Path.Combine(targetFolder, relativeFile));
        }

        // EnsureDirectory records parents before their children, so walking the list backwards
        // tries children first, and a parent may be empty by the time it is checked.
        for (var index = installed.CreatedDirectories.Count - 1; index >= 0; index--)
        {
            var directory = installed.CreatedDirectories[index];
            try
            {
                if (Directory.Exists(directory) && !Directory.EnumerateFileSystemEntries(directory).Any())
                    Directory.Delete(directory);
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
            }
        }
    }

    private static async Task CopyFileAsync(string source, string destination, CancellationToken cancellationToken)
    {
        if (File.Exists(destination))
        {
            // Attributes such as read-only are cleared so that FileMode.Create can overwrite the
            // existing file.
            File.SetAttributes(destination, FileAttributes.Normal);
        }

        await using var input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, true);
        await using var output = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true);
        await input.CopyToAsync(output, cancellationToken);
    }

    private static void EnsureDirectory(string? directory, InstalledFiles result)
    {
        if (Directory.Exists(directory))
            return;

        // Trailing separators are trimmed so that GetDirectoryName returns the real parent. The
        // recursion creates and records missing ancestors from the root down before this
        // directory.
        var parent = Path.GetDirectoryName(directory!.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        if (!string.IsNullOrEmpty(parent))
            EnsureDirectory(parent, result);
        Directory.CreateDirectory(directory);
        result.CreatedDirectories.Add(directory);
    }

    private static void TryDeleteFile(string path)
    {
        try
        {
            if (File.Exists(path)) File.Delete(path);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
        }
    }
}
