using System.IO.Compression;
using System.Security.Cryptography;
using PRILAVEL.SetupStub.Models;

namespace PRILAVEL.SetupStub.Services;

public sealed class PackageExtractor
{
    /// <summary>
    /// Copies the ZIP section out of the setup file into a new working folder under the temp
    /// PRILAVEL.Setup folder, checks it against the manifest's SHA-256 and extracts it into the
    /// "payload" folder there. On any failure the working folder is removed.
    /// </summary>
    public async Task<ExtractedPackage> ExtractAsync(PackageData package, CancellationToken cancellationToken)
    {
        var workingDirectory = Path.Combine(Path.GetTempPath(), "PRILAVEL.Setup", $"Extract_{Guid.NewGuid():N}");
        var extracted = new ExtractedPackage(workingDirectory, Path.Combine(workingDirectory, "payload"));
        try
        {
            Directory.CreateDirectory(workingDirectory);
            var zipPath = Path.Combine(workingDirectory, "package.zip");
            using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
            await using (var source = new FileStream(package.ExecutablePath, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, true))
            await using (var destination = new FileStream(zipPath, FileMode.CreateNew, FileAccess.Write, FileShare.None, 81920, true))
            {
                source.Seek(package.ZipOffset, SeekOrigin.Begin);
                await StreamCopy.CopyRangeAsync(source, destination, package.ZipLength, hash, cancellationToken);
            }

            if (!string.Equals(Convert.ToHexString(hash.GetHashAndReset()), package.Manifest.ArchiveSha256, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("The setup package is damaged: its checksum does not match.");

            await ZipFile.ExtractToDirectoryAsync(zipPath, extracted.PayloadDirectory, cancellationToken);
            return extracted;
        }
        catch
        {
            extracted.Dispose();
            throw;
        }
    }
}
