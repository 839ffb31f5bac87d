/*
 * Backs the first setup page. It shows the manifest's application name and version, moves to the
 * install-location page on Next, and shuts the application down on Cancel. The factory builds a
 * new location page each time Next runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PRILAVEL.SetupStub.Commands;
using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;

namespace PRILAVEL.SetupStub.ViewModels;

public partial class WelcomeViewModel : ObservableObject
{
    private readonly NavigationService _navigationService;
    private readonly ViewModelFactory _viewModels;

    [ObservableProperty]
    private string applicationName = string.Empty;

    [ObservableProperty]
    private string version = string.Empty;

    public RelayCommand NextCommand { get; }
    public RelayCommand CancelCommand { get; }

    public WelcomeViewModel(NavigationService navigationService, PackageData package, ViewModelFactory viewModels)
    {
        _navigationService = navigationService;
        _viewModels = viewModels;
        ApplicationName = package.Manifest.AppName;
        Version = package.Manifest.Version;
        NextCommand = new RelayCommand(NavigateNext);
        CancelCommand = new RelayCommand(() => System.Windows.Application.Current.Shutdown());
    }

    private void NavigateNext()
    {
        _navigationService.Navigate(_viewModels.CreateInstallLocation());
    }
}
