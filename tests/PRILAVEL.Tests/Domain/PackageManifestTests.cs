/*
 * Checks the package manifest from end to end: building it from a project request, round-tripping
 * it through the JSON serializer, and the validator's rejection of each broken field. Each
 * validator case starts from a fresh valid manifest, so the field it breaks is the only fault.
 */
using PRILAVEL.Packager.Domain.Entities;
using PRILAVEL.Packager.Domain.Packaging;

namespace PRILAVEL.Tests.Domain;

public sealed class PackageManifestTests
{
    /// <summary>
    /// Sixty-four hex digits, the length of a SHA-256 written in hex, so this value passes the
    /// checksum rule.
    /// </summary>
    private static readonly string Sha = new('a', 64);

    /// <summary>
    /// A manifest that passes validation; each case below spoils one field of a fresh copy.
    /// </summary>
    private static PackageManifest ValidManifest() => new()
    {
        AppName = "App",
        Version = "1.2",
        MainExecutable = "bin/app.exe",
        ArchiveSha256 = Sha
    };

    [Fact]
    public void Create_TrimsTheRequestAndSurvivesTheJsonRoundTrip()
    {
        // Every text field carries surrounding spaces, which Create is expected to trim.
        var project = new PackageProject
        {
            Metadata = { AppName = " App ", Version = " 2.1 ", Publisher = " Pub ", MainExecutable = " bin/app.exe " },
            InstallerConfiguration = { DefaultInstallDirectory = " %LocalAppData% ", PerUser = true, RegisterUninstaller = false },
            ShortcutConfiguration = { StartMenuShortcut = true }
        };
        // A fixed build time, so the value after the round trip can be compared exactly.
        var built = new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero);

        var json = PackageManifestSerializer.SerializeToUtf8Bytes(PackageManifest.Create(project, PackageManifest.IconEntryName, Sha, built));
        var manifest = PackageManifestSerializer.Deserialize(json);

        // The JSON uses camelCase property names.
        Assert.Contains("\"appName\"", System.Text.Encoding.UTF8.GetString(json));
        Assert.Equal(("App", "2.1", "Pub", "bin/app.exe", "%LocalAppData%"),
            (manifest.AppName, manifest.Version, manifest.Publisher, manifest.MainExecutable, manifest.DefaultInstallPath));
        // EnableRollback is never set on the project, yet it is expected to come back true.
        Assert.True(manifest.PerUser && manifest.StartMenuShortcut && manifest.EnableRollback);
        Assert.False(manifest.RegisterUninstaller || manifest.DesktopShortcut);
        Assert.Equal((PackageManifest.IconEntryName, Sha, built), (manifest.IconFile, manifest.ArchiveSha256, manifest.BuildDateUtc));
        PackageManifestValidator.Validate(manifest);
    }

    [Fact]
    public void Deserialize_MalformedOrNullJson_IsInvalidData()
    {
        // Truncated JSON and a literal null must both surface as InvalidDataException, not as a
        // JSON exception or a null manifest.
        Assert.Throws<InvalidDataException>(() => PackageManifestSerializer.Deserialize("{\"appName\":"u8));
        Assert.Throws<InvalidDataException>(() => PackageManifestSerializer.Deserialize("null"u8));
    }

    [Fact]
    public void Validate_RejectsEachBrokenField()
    {
        // Each action breaks one rule: an unknown format version, a name ending in a dot, a
        // prefixed version, a main executable that is not an .exe or that climbs out of the
        // folder, a missing or non-hex checksum, and an icon path that climbs out.
        var broken = new Action<PackageManifest>[]
        {
            m => m.FormatVersion = 2,
            m => m.AppName = "App.",
            m => m.Version = "v1.0",
            m => m.MainExecutable = "bin/app.dll",
            m => m.MainExecutable = "../app.exe",
            m => m.ArchiveSha256 = null,
            m => m.ArchiveSha256 = new string('g', 64),
            m => m.IconFile = "a/../../icon.ico"
        };

        foreach (var breakField in broken)
        {
            var manifest = ValidManifest();
            breakField(manifest);
            Assert.Throws<InvalidDataException>(() => PackageManifestValidator.Validate(manifest));
        }

        // The checksum check ignores case, and a manifest with no icon file is still valid.
        var withoutIcon = ValidManifest();
        withoutIcon.ArchiveSha256 = Sha.ToUpperInvariant();
        PackageManifestValidator.Validate(withoutIcon);
    }
}
