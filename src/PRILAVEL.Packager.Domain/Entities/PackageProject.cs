/*
 * Each nested option object starts as a fresh instance, so PackageManifest.Create reads them
 * without null checks unless a caller assigns null.
 */
namespace PRILAVEL.Packager.Domain.Entities;

/// <summary>
/// Kurulum dosyası oluşturmak için bir paketleme isteği.
/// </summary>
public sealed class PackageProject
{
    public string ReleaseFolderPath { get; set; } = string.Empty;
    public string OutputFilePath { get; set; } = string.Empty;
    public ApplicationMetadata Metadata { get; set; } = new();
    public InstallerConfiguration InstallerConfiguration { get; set; } = new();
    public ShortcutConfiguration ShortcutConfiguration { get; set; } = new();
}
