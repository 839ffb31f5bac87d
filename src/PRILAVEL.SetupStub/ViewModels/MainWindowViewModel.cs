/*
 * Supplies the window's application name and version, and picks the first page. Without resume
 * options it opens the welcome page; with them it goes straight to the progress page using the
 * stored directory and shortcut choices.
 */
using PRILAVEL.SetupStub.Services;
using PRILAVEL.SetupStub.Models;

namespace PRILAVEL.SetupStub.ViewModels;

public sealed class MainWindowViewModel
{
    public NavigationService Navigation { get; }
    public string ApplicationName { get; }
    public string Version { get; }

    public MainWindowViewModel(NavigationService navigationService, ViewModelFactory viewModels, PackageData package, ResumeInstallOptions? resume = null)
    {
        Navigation = navigationService;
        ApplicationName = package.Manifest.AppName;
        // The version shown gets a "v" prefix, so "2.1.0" is displayed as "v2.1.0".
        Version = "v" + package.Manifest.Version;
        if (resume is null)
        {
            Navigation.Navigate(viewModels.CreateWelcome());
        }
        else
        {
            Navigation.Navigate(viewModels.CreateInstallProgress(resume.InstallDirectory, resume.DesktopShortcut, resume.StartMenuShortcut));
        }
    }
}
