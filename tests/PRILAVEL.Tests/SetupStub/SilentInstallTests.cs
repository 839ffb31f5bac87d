/*
 * Runs the silent installer end to end against packages built in a temporary folder. Each package
 * is a Setup.exe holding serialized manifest bytes followed by a ZIP of a small payload. The
 * workflow is resolved from the same service registration the setup stub uses. Tests check exit
 * codes and the files left behind: a normal install with a report file, a package refusing silent
 * mode, a checksum mismatch, language carry-over on update, and rollback after failure.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using PRILAVEL.Packager.Domain.Packaging;
using PRILAVEL.SetupStub.DependencyInjection;
using PRILAVEL.SetupStub.Localization;
using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;

// Loc is one instance for the whole process, so tests that switch its language must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRILAVEL.Tests.SetupStub;

/// <summary>
/// Per-user packages with no shortcuts, since elevation, shortcuts and the registry are
/// Windows-only.
/// </summary>
public sealed class SilentInstallTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own temp folder, and Dispose
    /// deletes it recursively.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("prilavel-").FullName;
    private readonly string _target;

    public SilentInstallTests()
    {
        // Because of the space in this name, every /DIR= argument carries a path with a space.
        _target = Path.Combine(_root, "Installed App");
    }

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// Writes the metadata and ZIP sections of a package whose payload is app.exe ("new") and
    /// data/readme.txt.
    /// </summary>
    private PackageData BuildPackage(Action<PackageManifest>? adjust = null)
    {
        // One call creates both release and release/data; Parent returns the release folder that
        // is zipped.
        var release = Directory.CreateDirectory(Path.Combine(_root, "release", "data")).Parent!.FullName;
        File.WriteAllText(Path.Combine(release, "app.exe"), "new");
        File.WriteAllText(Path.Combine(release, "data", "readme.txt"), "readme");
        using var zip = new MemoryStream();
        // The archive is built in memory so the hash below covers exactly the bytes appended to
        // Setup.exe.
        ZipFile.CreateFromDirectory(release, zip);
        var manifest = new PackageManifest
        {
            AppName = "Test App",
            Version = "2.0",
            MainExecutable = "app.exe",
            DefaultInstallPath = _root,
            PerUser = true,
            RegisterUninstaller = false,
            ArchiveSha256 = Convert.ToHexString(SHA256.HashData(zip.ToArray()))
        };
        // adjust runs after the hash is stored, so a test can overwrite ArchiveSha256 or any other
        // field.
        adjust?.Invoke(manifest);

        var metadata = PackageManifestSerializer.SerializeToUtf8Bytes(manifest);
        var setupPath = Path.Combine(_root, "Setup.exe");
        // The file is the metadata followed directly by the archive. With 300 metadata bytes, for
        // example, ZipOffset is 300 and ZipLength is the archive's size.
        File.WriteAllBytes(setupPath, [.. metadata, .. zip.ToArray()]);
        return new PackageData { ExecutablePath = setupPath, Manifest = manifest, ZipOffset = metadata.Length, ZipLength = zip.Length };
    }

    private static async Task<int> RunAsync(PackageData package, params string[] args)
    {
        var services = new ServiceCollection();
        // This uses the stub's own registration, so the workflow runs with its real services.
        services.AddSetupStub(package);
        using var provider = services.BuildServiceProvider();
        return await provider.GetRequiredService<SilentInstallWorkflow>().ExecuteAsync(package, args);
    }

    private void WriteEarlierInstall(string language = "")
    {
        Directory.CreateDirectory(_target);
        // The old install holds app.exe with "old" and old.txt, which the payload lacks. Its
        // uninstall.json records the folder, language and per-user flag for an update to read.
        File.WriteAllText(Path.Combine(_target, "app.exe"), "old");
        File.WriteAllText(Path.Combine(_target, "old.txt"), "kept");
        File.WriteAllText(Path.Combine(_target, "uninstall.json"),
            JsonSerializer.Serialize(new UninstallInfo { InstallDirectory = _target, Language = language, PerUser = true }));
    }

    [Fact]
    public async Task DirAndReport_InstallThePayloadAndReportTheFolder()
    {
        var report = Path.Combine(_root, "report.txt");

        // A successful run returns 0 and writes exactly the install folder into the report file.
        var exitCode = await RunAsync(BuildPackage(), "/VERYSILENT", "/DIR=" + _target, "/REPORT=" + report);

        Assert.Equal(0, exitCode);
        Assert.Equal("new", File.ReadAllText(Path.Combine(_target, "app.exe")));
        Assert.True(File.Exists(Path.Combine(_target, "data", "readme.txt")));
        Assert.Equal(_target, File.ReadAllText(report));
    }

    [Fact]
    public async Task PackageWithoutSilentSupport_ExitsWithTwo()
    {
        // The refusal returns 2 before any target folder is created.
        Assert.Equal(2, await RunAsync(BuildPackage(m => m.SilentInstallSupported = false), "/SILENT", "/DIR=" + _target));
        Assert.False(Directory.Exists(_target));
    }

    [Fact]
    public async Task ChecksumMismatch_ExitsWithOneAndInstallsNothing()
    {
        // The replaced checksum does not match the archive, so the run returns 1 without writing
        // app.exe.
        var exitCode = await RunAsync(BuildPackage(m => m.ArchiveSha256 = new string('0', 64)), "/VERYSILENT", "/DIR=" + _target);

        Assert.Equal(1, exitCode);
        Assert.False(File.Exists(Path.Combine(_target, "app.exe")));
    }

    [Fact]
    public async Task Update_WithoutLang_TakesTheEarlierInstallsLanguage()
    {
        // Starting in "en" means "tr" can only come from uninstall.json. The finally block
        // restores "en" for the tests that follow.
        Loc.Instance.SetLanguage("en");
        WriteEarlierInstall("tr");
        try
        {
            Assert.Equal(0, await RunAsync(BuildPackage(), "/VERYSILENT", "/UPDATE", "/DIR=" + _target));
            Assert.Equal("tr", Loc.Instance.Current.Code);
        }
        finally
        {
            Loc.Instance.SetLanguage("en");
        }
    }

    [Fact]
    public async Task FailureAfterCopying_RollsBackToTheEarlierInstall()
    {
        WriteEarlierInstall();

        // The package asks for an uninstaller that it does not carry, so the install fails after
        // its files were copied.
        var exitCode = await RunAsync(BuildPackage(m => m.RegisterUninstaller = true), "/VERYSILENT", "/DIR=" + _target);

        Assert.Equal(1, exitCode);
        Assert.Equal("old", File.ReadAllText(Path.Combine(_target, "app.exe")));
        Assert.Equal("kept", File.ReadAllText(Path.Combine(_target, "old.txt")));
        // Rollback restores the old app.exe, keeps old.txt and removes the data folder the new
        // payload added.
        Assert.False(Directory.Exists(Path.Combine(_target, "data")));
    }

    [Fact]
    public async Task FailedFirstInstall_RemovesItsFolderAndFailsWithItsOwnError()
    {
        var package = BuildPackage(m => m.RegisterUninstaller = true);
        var services = new ServiceCollection();
        services.AddSetupStub(package);
        using var provider = services.BuildServiceProvider();
        // The installation workflow is called directly rather than the silent one, so the
        // exception reaches the test instead of becoming an exit code.
        var context = provider.GetRequiredService<InstallationContextFactory>().Create(package, _target, false, false, false);

        // Nothing was registered, so rollback must not reach for the registry entry or shortcuts.
        await Assert.ThrowsAsync<FileNotFoundException>(() => provider.GetRequiredService<InstallationWorkflow>().InstallAsync(context, delegate { }));
        // The failed first install leaves no target folder at all.
        Assert.False(Directory.Exists(_target));
    }
}
