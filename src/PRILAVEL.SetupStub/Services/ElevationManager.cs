/*
 * Checks whether the current process holds the administrator role, and relaunches this same
 * executable through the shell's runas verb with the given arguments. If the user declines the
 * elevation prompt, the method returns false instead of throwing; any other start failure
 * propagates.
 */
using System.Security.Principal;
using System.Diagnostics;

namespace PRILAVEL.SetupStub.Services;

public sealed class ElevationManager
{
    /// <summary>
    /// This is the native error code that the catch filter below treats as a declined prompt.
    /// </summary>
    private const int ErrorCancelled = 1223;

    public bool IsAdministrator()
    {
        using var identity = WindowsIdentity.GetCurrent();
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }

    public bool TryStartElevated(string arguments, out Process? process)
    {
        var path = Environment.ProcessPath ?? throw new InvalidOperationException("Could not determine the setup file path.");
        var startInfo = new ProcessStartInfo
        {
            FileName = path,
            Arguments = arguments,
            WorkingDirectory = Path.GetDirectoryName(path) ?? Environment.CurrentDirectory,
            UseShellExecute = true,
            Verb = "runas"
        };

        try
        {
            // A true result only means the prompt was not declined, and the out process can still
            // be null here.
            process = Process.Start(startInfo);
            return true;
        }
        catch (System.ComponentModel.Win32Exception exception) when (exception.NativeErrorCode == ErrorCancelled)
        {
            process = null;
            return false;
        }
    }
}
