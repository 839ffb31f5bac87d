namespace PRILAVEL.SetupStub.Services;

/// <summary>
/// What one install run wrote: file paths relative to the install directory, the directories it
/// created (parents first) and the bytes copied.
/// </summary>
public sealed class InstalledFiles
{
    public List<string> Files { get; } = [];
    public List<string> CreatedDirectories { get; } = [];
    public long TotalBytes { get; set; }
}
