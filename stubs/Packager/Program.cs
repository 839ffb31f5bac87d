// Stand-in for the PRILAVEL packager, which is not in this repository. It wraps a release folder
// into a Setup.exe through the domain library: [stub][metadata JSON][ZIP][36-byte footer].
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using PRILAVEL.Packager.Domain.Entities;
using PRILAVEL.Packager.Domain.Packaging;

var positional = new List<string>();
var perUser = false;
string? uninstaller = null;
for (var index = 0; index < args.Length; index++)
{
    if (args[index] == "--per-user") perUser = true;
    else if (args[index] == "--uninstaller" && index + 1 < args.Length) uninstaller = args[++index];
    else positional.Add(args[index]);
}

if (positional.Count != 6)
{
    Console.Error.WriteLine("usage: Packager STUB_EXE RELEASE_FOLDER OUTPUT_FILE APP_NAME VERSION MAIN_EXE [--per-user] [--uninstaller FILE]");
    return 2;
}

var project = new PackageProject
{
    ReleaseFolderPath = positional[1],
    OutputFilePath = positional[2],
    Metadata = { AppName = positional[3], Version = positional[4], MainExecutable = positional[5] },
    InstallerConfiguration =
    {
        PerUser = perUser,
        // A per-user install must not need administrator rights, so it goes under the user's profile.
        DefaultInstallDirectory = perUser ? @"%LocalAppData%\Programs" : "%ProgramFiles%",
        // Only a package that carries an uninstaller can register one.
        RegisterUninstaller = uninstaller != null
    }
};

// The whole release folder becomes the archive; the uninstaller goes to its reserved entry.
using var archive = new MemoryStream();
ZipFile.CreateFromDirectory(project.ReleaseFolderPath, archive);
if (uninstaller != null)
{
    using var zip = new ZipArchive(archive, ZipArchiveMode.Update, leaveOpen: true);
    zip.CreateEntryFromFile(uninstaller, PackageManifest.UninstallerEntryName);
}
var zipBytes = archive.ToArray();

var manifest = PackageManifest.Create(project, null, Convert.ToHexString(SHA256.HashData(zipBytes)), DateTimeOffset.UtcNow);
try
{
    PackageManifestValidator.Validate(manifest);
}
catch (InvalidDataException exception)
{
    Console.Error.WriteLine(exception.Message);
    return 1;
}

var metadata = PackageManifestSerializer.SerializeToUtf8Bytes(manifest);
using (var output = new BinaryWriter(File.Create(project.OutputFilePath)))
{
    output.Write(File.ReadAllBytes(positional[0]));
    output.Write(metadata);
    output.Write(zipBytes);
    output.Write((long)metadata.Length);
    output.Write((long)zipBytes.Length);
    output.Write(PackageLayout.ContainerFormatVersion);
    output.Write(Encoding.ASCII.GetBytes(PackageLayout.FooterMagic));
}

Console.WriteLine($"{project.OutputFilePath}: {manifest.AppName} {manifest.Version}, {zipBytes.Length} bytes of archive");
return 0;
