/*
 * Holds two shell helpers. One is a one-way binding converter that turns the current page view
 * model and a step number into a Done, Active or Pending label. The other is a factory that builds
 * each page view model with the shared navigation and package, resolving further services from the
 * container. Pages hand the factory to each other to move from welcome to location, progress and
 * finish.
 */
using System.Globalization;
using System.Windows.Data;
using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;
using Microsoft.Extensions.DependencyInjection;

namespace PRILAVEL.SetupStub.ViewModels;

public sealed class PageStepConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null or unrecognized page counts as the welcome step.
        var selectedStep = value switch
        {
            WelcomeViewModel => 0,
            InstallLocationViewModel => 1,
            InstallProgressViewModel => 2,
            FinishViewModel => 3,
            _ => 0
        };
        // The binding parameter carries the step index as text; a missing or non-numeric parameter
        // counts as step 0.
        var step = int.TryParse(
            parameter as string,
            NumberStyles.Integer,
            CultureInfo.InvariantCulture,
            out var parsedStep)
            ? parsedStep
            : 0;

        // On the finish page every step reads Done, including step 3 itself. On the progress page,
        // step 2, parameter 1 gives Done, 2 gives Active and 3 gives Pending.
        if (selectedStep == 3)
        {
            return "Done";
        }

        if (step < selectedStep)
        {
            return "Done";
        }

        return step == selectedStep ? "Active" : "Pending";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

public sealed class ViewModelFactory
{
    private readonly IServiceProvider _services;
    private readonly NavigationService _navigation;
    private readonly PackageData _package;

    public ViewModelFactory(IServiceProvider services, NavigationService navigation, PackageData package)
    {
        _services = services;
        _navigation = navigation;
        _package = package;
    }

    public WelcomeViewModel CreateWelcome() => new(_navigation, _package, this);

    /// <summary>
    /// Services are resolved each time a page is built, so their lifetime follows the container's
    /// registrations.
    /// </summary>
    public InstallLocationViewModel CreateInstallLocation() => new(
        _navigation,
        _package,
        _services.GetRequiredService<InstallPathValidator>(),
        _services.GetRequiredService<ElevationManager>(),
        this);

    public InstallProgressViewModel CreateInstallProgress(
        string installPath,
        bool createDesktopShortcut,
        bool createStartMenuShortcut) => new(
            _navigation,
            _package,
            installPath,
            createDesktopShortcut,
            createStartMenuShortcut,
            _services.GetRequiredService<InstallationWorkflow>(),
            _services.GetRequiredService<InstallationContextFactory>(),
            this);

    /// <summary>
    /// The finish page receives only the four values it displays or acts on, taken from the
    /// completed context.
    /// </summary>
    public FinishViewModel CreateFinish(InstallationContext context) => new(
        context.InstallDirectory,
        context.MainExecutable,
        context.ApplicationName,
        context.RunAfterInstall);
}
