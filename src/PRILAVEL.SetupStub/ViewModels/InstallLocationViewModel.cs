/*
 * Backs the wizard page where the user picks the install folder and shortcut options, which start
 * from the manifest's defaults. Install validates the path and shows any error on the page. It
 * then either moves to the progress page with the choices or, for an all-users package without
 * admin rights, passes them to an elevated relaunch. Back rebuilds the welcome page through the
 * factory.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using PRILAVEL.SetupStub.Commands;
using PRILAVEL.SetupStub.Localization;
using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;

namespace PRILAVEL.SetupStub.ViewModels;

public sealed partial class InstallLocationViewModel : ObservableObject
{
    private readonly NavigationService _navigationService;
    private readonly PackageData _package;
    private readonly InstallPathValidator _pathValidator;
    private readonly ElevationManager _elevationManager;
    private readonly ViewModelFactory _viewModels;

    [ObservableProperty]
    private string installPath;

    [ObservableProperty]
    private bool desktopShortcut;

    [ObservableProperty]
    private bool startMenuShortcut;

    [ObservableProperty]
    private string errorMessage = string.Empty;

    public RelayCommand BackCommand { get; }
    public RelayCommand InstallCommand { get; }

    public InstallLocationViewModel(
        NavigationService navigationService,
        PackageData package,
        InstallPathValidator pathValidator,
        ElevationManager elevationManager,
        ViewModelFactory viewModels)
    {
        _navigationService = navigationService;
        _package = package;
        _pathValidator = pathValidator;
        _elevationManager = elevationManager;
        _viewModels = viewModels;
        installPath = pathValidator.GetDefaultPath(package.Manifest);
        desktopShortcut = package.Manifest.DesktopShortcut;
        startMenuShortcut = package.Manifest.StartMenuShortcut;
        BackCommand = new RelayCommand(() => _navigationService.Navigate(_viewModels.CreateWelcome()));
        InstallCommand = new RelayCommand(Install);
    }

    /// <summary>
    /// An all-users package needs administrator rights: without them the wizard relaunches itself
    /// elevated with the choices made here, and this process ends.
    /// </summary>
    private void Install()
    {
        string path;
        try
        {
            // Later steps receive the path Validate returns, not the raw text. A rejected path
            // arrives as ArgumentException, whose message is shown while the user stays on this
            // page.
            path = _pathValidator.Validate(InstallPath);
        }
        catch (ArgumentException exception)
        {
            ErrorMessage = exception.Message;
            return;
        }

        // A previous error is cleared once the path passes.
        ErrorMessage = string.Empty;
        if (!_package.Manifest.PerUser && !_elevationManager.IsAdministrator())
        {
            // The resume options carry the validated path, both shortcut flags and the current
            // language code, so the elevated instance continues with the same choices.
            var resume = new ResumeInstallOptions(path, DesktopShortcut, StartMenuShortcut, Loc.Instance.Current.Code);
            if (_elevationManager.TryStartElevated(resume.ToArguments(), out var process))
            {
                // Only the launch matters, so the handle, which may be null, is released before
                // this process shuts down.
                process?.Dispose();
                Application.Current.Shutdown();
            }
            else
            {
                // When the elevated start fails, nothing is installed and the localized message is
                // shown.
                ErrorMessage = Loc.T("error.needAdmin");
            }
            return;
        }

        _navigationService.Navigate(_viewModels.CreateInstallProgress(path, DesktopShortcut, StartMenuShortcut));
    }
}
