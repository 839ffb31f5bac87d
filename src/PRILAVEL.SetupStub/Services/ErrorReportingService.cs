/*
 * Writes an exception's message and stack trace to the logger as a single error entry, with a
 * blank line between them.
 */
namespace PRILAVEL.SetupStub.Services;

public sealed class ErrorReportingService
{
    private readonly LoggingService _logger;

    public ErrorReportingService(LoggingService logger)
    {
        _logger = logger;
    }

    public void Report(Exception exception)
    {
        _logger.Error($"Message: {exception.Message}\r\n\r\nStackTrace:\r\n{exception.StackTrace}");
    }
}
