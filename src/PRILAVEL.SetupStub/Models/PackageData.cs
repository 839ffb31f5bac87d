/*
 * Describes a setup package: the executable that carries it, its manifest, and where the zip
 * payload sits inside that file, given as an offset and a length.
 */
using PRILAVEL.Packager.Domain.Packaging;

namespace PRILAVEL.SetupStub.Models;

public sealed class PackageData
{
    public required string ExecutablePath { get; init; }
    public required PackageManifest Manifest { get; init; }
    public long ZipOffset { get; init; }
    public long ZipLength { get; init; }
    public bool IsPreview { get; init; }
}
