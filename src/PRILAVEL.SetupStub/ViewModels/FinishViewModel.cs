/*
 * Backs the wizard's last page. It keeps the install folder and main executable, and exposes a
 * run-after-install toggle bound to the view. Its finish command may launch the installed program,
 * then always shuts setup down.
 */
using System.Diagnostics;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using PRILAVEL.SetupStub.Commands;

namespace PRILAVEL.SetupStub.ViewModels;

public sealed partial class FinishViewModel : ObservableObject
{
    private readonly string _installDirectory;
    private readonly string _mainExecutable;

    [ObservableProperty]
    private bool runAfterInstall;

    public string ApplicationName { get; }
    public RelayCommand FinishCommand { get; }

    public FinishViewModel(string installDirectory, string mainExecutable, string applicationName, bool runAfterInstall)
    {
        _installDirectory = installDirectory;
        _mainExecutable = mainExecutable;
        ApplicationName = applicationName;
        // This assigns the generated property's backing field directly, so no change notification
        // fires during construction.
        this.runAfterInstall = runAfterInstall;
        FinishCommand = new RelayCommand(Finish);
    }

    /// <summary>
    /// Starts the installed application when asked, from its install folder, then ends setup.
    /// </summary>
    private void Finish()
    {
        if (RunAfterInstall)
        {
            // The path is the install folder joined with the manifest's executable name, and the
            // working directory is that folder. Start may return null, and the handle is not
            // needed, so it is disposed at once.
            Process.Start(new ProcessStartInfo(Path.Combine(_installDirectory, _mainExecutable))
            {
                UseShellExecute = true,
                WorkingDirectory = _installDirectory
            })?.Dispose();
        }

        // Shutdown runs whether or not the launch happened, ending the wizard either way.
        Application.Current.Shutdown();
    }
}
