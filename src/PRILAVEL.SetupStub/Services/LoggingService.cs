namespace PRILAVEL.SetupStub.Services;

/// <summary>
/// Appends timestamped lines to setup.log in the temp PRILAVEL.Setup folder. A log that cannot be
/// written is skipped, so logging never fails an install.
/// </summary>
public sealed class LoggingService
{
    private readonly object _gate = new();
    private readonly string _logPath = Path.Combine(Path.GetTempPath(), "PRILAVEL.Setup", "setup.log");

    public void Info(string message) => Write("INFO", message);

    public void Warning(string message) => Write("WARN", message);

    public void Error(string message) => Write("ERROR", message);

    private void Write(string level, string message)
    {
        try
        {
            lock (_gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_logPath)!);
                File.AppendAllText(_logPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] {message}{Environment.NewLine}");
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
        }
    }
}
