/*
 * Holds the payload directory of an unpacked package, and on disposal deletes the whole working
 * directory recursively.
 */
namespace PRILAVEL.SetupStub.Services;

public sealed class ExtractedPackage : IDisposable
{
    private readonly string _workingDirectory;

    public ExtractedPackage(string workingDirectory, string payloadDirectory)
    {
        _workingDirectory = workingDirectory;
        PayloadDirectory = payloadDirectory;
    }

    public string PayloadDirectory { get; }

    public void Dispose()
    {
        // IO and access errors during cleanup are swallowed, so a locked or protected file does
        // not make disposal throw.
        try
        {
            if (Directory.Exists(_workingDirectory))
                Directory.Delete(_workingDirectory, true);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
        }
    }
}
