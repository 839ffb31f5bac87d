/*
 * Converts a PackageManifest to and from indented UTF-8 JSON with web defaults, so names are
 * camelCase on write and matched case-insensitively on read. Deserialize reports malformed JSON
 * and a literal null document as InvalidDataException.
 */
using System.Text.Json;

namespace PRILAVEL.Packager.Domain.Packaging;

public static class PackageManifestSerializer
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true
    };

    public static byte[] SerializeToUtf8Bytes(PackageManifest manifest)
    {
        ArgumentNullException.ThrowIfNull(manifest);
        return JsonSerializer.SerializeToUtf8Bytes(manifest, Options);
    }

    public static PackageManifest Deserialize(ReadOnlySpan<byte> utf8Json)
    {
        PackageManifest? manifest;
        try
        {
            manifest = JsonSerializer.Deserialize<PackageManifest>(utf8Json, Options);
        }
        catch (JsonException ex)
        {
            throw new InvalidDataException("Paket metadata (metadata.json) okunamadı.", ex);
        }

        return manifest ?? throw new InvalidDataException("Paket metadata (metadata.json) boş.");
    }
}
