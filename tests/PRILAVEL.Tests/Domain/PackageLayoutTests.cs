using System.Buffers.Binary;
using System.Text;
using PRILAVEL.Packager.Domain.Packaging;

namespace PRILAVEL.Tests.Domain;

public sealed class PackageLayoutTests
{
    private const int StubSize = 256;

    /// <summary>
    /// A stub of StubSize bytes, then a footer, padding and, when certificateSize is above zero, a
    /// certificate table that a PE32+ header points at.
    /// </summary>
    private static byte[] BuildFile(int padding, int certificateSize, bool tableAtEnd = true)
    {
        var footerEnd = StubSize + PackageLayout.FooterSize;
        var file = new byte[footerEnd + padding + certificateSize];
        Encoding.ASCII.GetBytes(PackageLayout.FooterMagic).CopyTo(file, footerEnd - PackageLayout.MagicSize);
        if (certificateSize > 0)
        {
            "MZ"u8.CopyTo(file);
            BinaryPrimitives.WriteUInt32LittleEndian(file.AsSpan(60), 64);
            "PE\0\0"u8.CopyTo(file.AsSpan(64));
            const int optionalHeader = 64 + 24;
            BinaryPrimitives.WriteUInt16LittleEndian(file.AsSpan(optionalHeader), 0x20B);
            BinaryPrimitives.WriteUInt32LittleEndian(file.AsSpan(optionalHeader + 108), 16);
            BinaryPrimitives.WriteUInt32LittleEndian(file.AsSpan(optionalHeader + 112 + 32), (uint)(footerEnd + padding));
            BinaryPrimitives.WriteUInt32LittleEndian(file.AsSpan(optionalHeader + 112 + 36), (uint)(certificateSize - (tableAtEnd ? 0 : 1)));
        }
        return file;
    }

    [Fact]
    public void FindFooterEnd_PlainFile_IsTheFileEnd()
    {
        var file = BuildFile(0, 0);
        Assert.Equal(file.Length, PackageLayout.FindFooterEnd(new MemoryStream(file)));
    }

    [Fact]
    public void FindFooterEnd_SignedFile_IsBeforeThePaddedCertificateTable()
    {
        Assert.Equal(StubSize + PackageLayout.FooterSize, PackageLayout.FindFooterEnd(new MemoryStream(BuildFile(0, 24))));
        Assert.Equal(StubSize + PackageLayout.FooterSize, PackageLayout.FindFooterEnd(new MemoryStream(BuildFile(7, 24))));

        // Padding past seven bytes, or a table that does not end the file, is not a signed layout.
        var tooFar = BuildFile(8, 24);
        Assert.Equal(tooFar.Length, PackageLayout.FindFooterEnd(new MemoryStream(tooFar)));
        var notAtEnd = BuildFile(0, 24, tableAtEnd: false);
        Assert.Equal(notAtEnd.Length, PackageLayout.FindFooterEnd(new MemoryStream(notAtEnd)));
    }
}
