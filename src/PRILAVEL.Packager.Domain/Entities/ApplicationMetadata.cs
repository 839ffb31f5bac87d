/*
 * Holds the editable name, version, publisher, executable and icon of a packaging request;
 * PackageManifest.Create trims the first four before copying them.
 */
namespace PRILAVEL.Packager.Domain.Entities;

public sealed class ApplicationMetadata
{
    public const string DefaultAppName = "PRILAVEL Player";
    public const string DefaultPublisher = "Sample Publisher";

    public string AppName { get; set; } = DefaultAppName;
    public string Version { get; set; } = "1.0.0";
    public string Publisher { get; set; } = DefaultPublisher;
    public string MainExecutable { get; set; } = string.Empty;
    public string IconPath { get; set; } = string.Empty;
}
