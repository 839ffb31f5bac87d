/*
 * Reads the package appended to the running setup executable. It locates the end of the footer and
 * reads the fixed-size footer, which holds the metadata length, ZIP length, container format and a
 * trailing magic string. After checking these, it loads and validates the manifest stored just
 * before the ZIP data. It returns where the ZIP lies in the file without reading it, so later
 * steps can stream it from the same executable.
 */
using PRILAVEL.Packager.Domain.Packaging;
using PRILAVEL.SetupStub.Models;

namespace PRILAVEL.SetupStub.Services;
public sealed class SetupPackageReader
{
    public PackageData Read()
    {
        var path = GetExecutablePath();
        using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);

        var end = PackageLayout.FindFooterEnd(fs);

        if (end < PackageLayout.FooterSize)
            throw new InvalidDataException("Invalid setup package: footer not found.");

        Span<byte> footer = stackalloc byte[PackageLayout.FooterSize];
        fs.Seek(end - PackageLayout.FooterSize, SeekOrigin.Begin);
        fs.ReadExactly(footer);

        // Footer fields: bytes 0–7 are the metadata length, 8–15 the ZIP length, 16–19 the format,
        // and the last MagicSize bytes the magic. BitConverter reads them in the machine's byte
        // order.
        var metadataLength = BitConverter.ToInt64(footer[..8]);
        var zipLength = BitConverter.ToInt64(footer[8..16]);
        var format = BitConverter.ToInt32(footer[16..20]);
        var magic = System.Text.Encoding.ASCII.GetString(footer[^PackageLayout.MagicSize..]);

        if (!string.Equals(magic, PackageLayout.FooterMagic, StringComparison.Ordinal))
            throw new InvalidDataException(
                "Package section not found. This file is not a Setup.exe produced by PRILAVEL Packager.");

        if (format != PackageLayout.ContainerFormatVersion)
            throw new InvalidDataException($"Unsupported setup container format: {format}.");

        if (metadataLength <= 0 || metadataLength > PackageLayout.MaxMetadataLength)
            throw new InvalidDataException("The metadata section is empty or invalid.");

        if (zipLength <= 0)
            throw new InvalidDataException("The ZIP section is empty or invalid.");

        // The file ends with metadata, then ZIP, then footer. With end 10,000, a 40-byte footer,
        // metadata 200 and ZIP 5,000, the metadata starts at 4,760 and the ZIP at 4,960. A result
        // of zero or less means the lengths overrun the executable part.
        var metadataOffset = end - PackageLayout.FooterSize - metadataLength - zipLength;

        if (metadataOffset <= 0)
            throw new InvalidDataException("The setup package lengths are invalid.");

        // The length was already capped at MaxMetadataLength, which bounds this cast and
        // allocation.
        var metadata = new byte[(int)metadataLength];
        fs.Seek(metadataOffset, SeekOrigin.Begin);
        fs.ReadExactly(metadata);

        var manifest = PackageManifestSerializer.Deserialize(metadata);
        PackageManifestValidator.Validate(manifest);

        return new PackageData
        {
            ExecutablePath = path,
            Manifest = manifest,
            ZipOffset = metadataOffset + metadataLength,
            ZipLength = zipLength
        };
    }
    /// <summary>
    /// Uses the process's own path because the package lives inside the running executable. It
    /// throws when that path is unknown or the file is missing.
    /// </summary>
    private static string GetExecutablePath()
    {
        var path = Environment.ProcessPath;
        if (!string.IsNullOrWhiteSpace(path) && File.Exists(path)) return path;
        throw new FileNotFoundException("Could not determine the path of the running Setup.exe.");
    }
}
