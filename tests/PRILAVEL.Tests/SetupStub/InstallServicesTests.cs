/*
 * Tests the setup stub's install services against real files in a temporary folder that Dispose
 * deletes again. xUnit builds a new instance for each test, so each test gets its own folder. The
 * tests cover the retry policy, undoing an install with FileInstaller.Remove, install path
 * validation, and how the uninstaller builder merges an earlier uninstall.json.
 */
using System.Text.Json;
using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;

namespace PRILAVEL.Tests.SetupStub;

public sealed class InstallServicesTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("prilavel-").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// Writes a file under the temporary root, creating its parent folders first, and returns its
    /// full path.
    /// </summary>
    private string WriteFile(string relativePath, string content = "x")
    {
        var path = Path.Combine(_root, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return path;
    }

    [Fact]
    public async Task RetryPolicy_RetriesUntilSuccessAndRethrowsTheLastFailure()
    {
        var retry = new RetryPolicyService();
        var calls = 0;
        // The action throws on the first two calls and succeeds on the third, so three allowed
        // attempts are just enough.
        await retry.ExecuteAsync(() => ++calls < 3 ? throw new IOException() : Task.CompletedTask, 3, 1);
        Assert.Equal(3, calls);

        calls = 0;
        // Every call fails, so after two attempts the last IOException escapes to the caller.
        await Assert.ThrowsAsync<IOException>(() => retry.ExecuteAsync(() => ++calls > 0 ? throw new IOException() : Task.CompletedTask, 2, 1));
        Assert.Equal(2, calls);
    }

    [Fact]
    public async Task FileInstallerRemove_UndoesOnlyWhatTheInstallWrote()
    {
        WriteFile("source/a.txt");
        WriteFile("source/sub/deep/b.txt");
        WriteFile("source/other/c.txt");
        // This file is in the target before the install, so Remove must leave it alone.
        var keep = WriteFile("target/keep.txt");
        var target = Path.Combine(_root, "target");
        var installer = new FileInstaller(new RetryPolicyService());
        var installed = new InstalledFiles();
        double lastProgress = 0;

        await installer.InstallAsync(Path.Combine(_root, "source"), target, installed, fraction => lastProgress = fraction);
        // Written after the install into a folder the install created, so that folder must survive
        // Remove because it is no longer empty.
        var userFile = WriteFile("target/other/user.txt");
        installer.Remove(installed, target);

        Assert.Equal(1.0, lastProgress);
        // Only the three payload files are recorded, not the file that was already there.
        Assert.Equal(3, installed.Files.Count);
        Assert.True(File.Exists(keep) && File.Exists(userFile));
        // "sub" and "sub/deep" were created by the install and hold nothing else, so both are
        // removed.
        Assert.False(Directory.Exists(Path.Combine(target, "sub")));
        Assert.Equal(["keep.txt", "other/user.txt"], Directory.GetFiles(target, "*", SearchOption.AllDirectories)
            .Select(file => Path.GetRelativePath(target, file).Replace('\\', '/')).Order());
    }

    [Fact]
    public void InstallPathValidator_RefusesEmptyAndRelativePaths()
    {
        var validator = new InstallPathValidator();

        Assert.Throws<ArgumentException>(() => validator.Validate(" "));
        Assert.Throws<ArgumentException>(() => validator.Validate("Apps/App"));
        // Path.GetFullPath collapses the ".." segment, so "x/../App" comes back as the root plus
        // "App".
        Assert.Equal(Path.Combine(_root, "App"), validator.Validate(Path.Combine(_root, "x", "..", "App")));
    }

    [Fact]
    public async Task UninstallerBuilder_KeepsFilesOfEarlierInstalls()
    {
        var installDirectory = Path.Combine(_root, "app");
        // The earlier install recorded old.dll and Shared.dll.
        File.WriteAllText(WriteFile("app/uninstall.json"), JsonSerializer.Serialize(new UninstallInfo { Files = ["old.dll", "Shared.dll"] }));
        var installed = new InstalledFiles();
        // Uninstall.exe is listed the way the workflow lists it for rollback; the builder keeps it
        // out of uninstall.json.
        installed.Files.AddRange(["shared.DLL", "app.exe", "Uninstall.exe"]);
        var context = new InstallationContext { InstallDirectory = installDirectory, ApplicationName = "App", Version = "2.0", Language = "tr", PerUser = true };

        await new UninstallerBuilder().CreateAsync(context, installed, WriteFile("work/Uninstall.exe", "uninstaller"));

        var info = JsonSerializer.Deserialize<UninstallInfo>(File.ReadAllText(Path.Combine(installDirectory, "uninstall.json")))!;
        // Each file appears once: names match without regard to case, the earlier spelling
        // Shared.dll is kept, and Uninstall.exe is left out.
        Assert.Equal(["app.exe", "old.dll", "Shared.dll"], info.Files);
        Assert.Equal(("2.0", "tr", true), (info.Version, info.Language, info.PerUser));
        // The uninstaller given as the source is copied into the install folder.
        Assert.Equal("uninstaller", File.ReadAllText(Path.Combine(installDirectory, "Uninstall.exe")));
    }
}
