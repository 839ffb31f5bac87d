using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace PRILAVEL.Packager.Domain.Packaging;

/// <summary>
/// Sabit paket yerleşimi: [setup][footer] dosyası.
/// </summary>
public static class PackageLayout
{
    public const int ContainerFormatVersion = 1;
    public const string FooterMagic = "DRXPKGFOOTER0001";
    public const int MagicSize = 16;
    /// <summary>
    /// 16 bytes of magic, a 4-byte value and two 8-byte values give 36 bytes.
    /// </summary>
    public const int FooterSize = MagicSize + 4 + 8 + 8;
    public const long MaxMetadataLength = 4 * 1024 * 1024;
    public const string ReservedDirectoryName = ".prilavel";
    public const string InstalledUninstallerFileName = "Uninstall.exe";
    public const string UninstallInfoFileName = "uninstall.json";

    /// <summary>
    /// Root entries the package reserves for itself.
    /// </summary>
    public static IReadOnlyList<string> ReservedRootNames { get; } =
    [
        ReservedDirectoryName,
        InstalledUninstallerFileName,
        UninstallInfoFileName
    ];

    /// <summary>
    /// Footer'ın bitiş ofsetini bulur. İmzalı dosyalarda footer, dosya sonundaki sertifika
    /// tablosundan hemen önce (hizalama dolgusu ile) yer alır; aksi halde dosya sonudur.
    /// </summary>
    public static long FindFooterEnd(Stream stream)
    {
        ArgumentNullException.ThrowIfNull(stream);

        // Sertifika tablosundan önce en fazla 7 baytlık dolgu olabileceği için birkaç aday denenir.
        if (TryGetCertificateTable(stream, out var certificateOffset))
        {
            // Offsets 0 to 7 bytes before the table are tried, covering padding up to 8-byte
            // alignment.
            for (var candidate = 0; candidate < 8; candidate++)
            {
                var end = certificateOffset - candidate;
                if (HasFooterMagicEndingAt(stream, end))
                    return end;
            }
        }

        // With no signature, or no magic found near the table, the footer ends at the file end.
        return stream.Length;
    }

    private static bool HasFooterMagicEndingAt(Stream stream, long end)
    {
        // A candidate end must leave room for a whole footer and lie inside the file.
        if (end < FooterSize || end > stream.Length)
            return false;

        Span<byte> magic = stackalloc byte[MagicSize];
        // This moves the stream position, so callers must seek again after the call.
        stream.Seek(end - MagicSize, SeekOrigin.Begin);
        stream.ReadExactly(magic);
        return Encoding.ASCII.GetString(magic) == FooterMagic;
    }

    /// <summary>
    /// PE sertifika tablosunun dosyadaki ofsetini döndürür. Tablo yalnızca dosyanın en
    /// sonundaysa (ofset + boyut dosya uzunluğuna eşitse) kabul edilir.
    /// </summary>
    private static bool TryGetCertificateTable(Stream stream, out long offset)
    {
        offset = 0;
        try
        {
            var length = stream.Length;
            // 64 bytes is the DOS header size, which holds the offset of the PE header at byte 60.
            if (length < 64) return false;
            if (ReadUInt16(stream, 0) != 0x5A4D) return false;

            // e_lfanew
            var peOffset = ReadUInt32(stream, 60);
            // The PE signature and the 20-byte file header must fit before the optional header
            // magic is read.
            if (peOffset <= 0 || peOffset + 24 + 2 > length) return false;
            if (ReadUInt32(stream, peOffset) != 0x00004550) return false;

            // security data directory ofseti, isteğe bağlı başlığın türüne göre
            var optionalHeaderOffset = peOffset + 4 + 20;
            var magic = ReadUInt16(stream, optionalHeaderOffset);
            // The data directories start at 96 in PE32 and 112 in PE32+; the directory count sits
            // 4 bytes before.
            var (numberOfRvaOffset, rvaSizeBase) = magic switch
            {
                0x10B => (92, 96),   // PE32
                0x20B => (108, 112), // PE32+
                _ => (-1, -1)
            };
            if (rvaSizeBase < 0) return false;

            // Each directory entry is 8 bytes, so entry 4 starts 32 bytes after the base.
            var dirOffset = optionalHeaderOffset + rvaSizeBase + (4 * 8); // 4 numaralı dizin (güvenlik)
            if (dirOffset + 8 > length) return false;

            var numberOfRva = ReadUInt32(stream, optionalHeaderOffset + numberOfRvaOffset);
            // Entry 4 exists only when the header declares at least five directories.
            if (numberOfRva <= 4) return false;

            long tableOffset = ReadUInt32(stream, dirOffset);
            long tableSize = ReadUInt32(stream, dirOffset + 4);
            // PE sertifika tablosu dosya-ham; yalnız PE'nin en sonundaysa (imzalı dosyalar).
            if (tableOffset <= 0 || tableSize <= 0 || tableOffset + tableSize != length)
                return false;

            offset = tableOffset;
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    private static ushort ReadUInt16(Stream stream, long position)
    {
        Span<byte> buffer = stackalloc byte[2];
        stream.Seek(position, SeekOrigin.Begin);
        stream.ReadExactly(buffer);
        return BinaryPrimitives.ReadUInt16LittleEndian(buffer);
    }

    private static uint ReadUInt32(Stream stream, long position)
    {
        Span<byte> buffer = stackalloc byte[4];
        stream.Seek(position, SeekOrigin.Begin);
        stream.ReadExactly(buffer);
        return BinaryPrimitives.ReadUInt32LittleEndian(buffer);
    }
}
