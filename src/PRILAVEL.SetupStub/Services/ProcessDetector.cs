namespace PRILAVEL.SetupStub.Services;

/// <summary>
/// Registered with the other services; nothing calls it yet.
/// </summary>
public sealed class ProcessDetector
{
}
