/*
 * A JSON-serialized uninstall descriptor that UninstallerBuilder writes into the install
 * directory. It holds installation settings and a sorted list of the installed files.
 */
namespace PRILAVEL.SetupStub.Models;

public sealed class UninstallInfo
{
    public string InstallDirectory { get; set; } = string.Empty;
    public string ApplicationName { get; set; } = string.Empty;
    public string MainExecutable { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string Language { get; set; } = string.Empty;
    public bool PerUser { get; set; }
    public List<string> Files { get; set; } = [];
}
