/*
 * Drives the install progress page. The constructor queues the install on the dispatcher, the
 * workflow runs on a thread-pool thread, and each progress report is posted back to the UI thread.
 * The percentage maps onto four step items, which are recomputed whenever progress or the error
 * flag changes. On success it navigates to the finish page built from the same context. On failure
 * it zeroes progress, shows the exception message and leaves every step pending.
 */
using System.Windows;
using System.Windows.Threading;
using PRILAVEL.SetupStub.Commands;
using PRILAVEL.SetupStub.Localization;
using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PRILAVEL.SetupStub.ViewModels;

public partial class InstallProgressViewModel : ObservableObject
{
    private readonly NavigationService _navigationService;
    private readonly PackageData _package;
    private readonly string _installPath;
    private readonly bool _createDesktopShortcut;
    private readonly bool _createStartMenuShortcut;
    private readonly InstallationWorkflow _workflow;
    private readonly InstallationContextFactory _contextFactory;
    private readonly ViewModelFactory _viewModels;

    [ObservableProperty]
    private int progress;

    [ObservableProperty]
    private string status = Loc.T("progress.preparing");

    [ObservableProperty]
    private bool hasError;

    [ObservableProperty]
    private string errorMessage = string.Empty;

    [ObservableProperty]
    private bool isInstalling;

    public RelayCommand CloseCommand { get; }

    /// <summary>
    /// There are four fixed steps, and their order must match the percentage thresholds in
    /// UpdateSteps.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<InstallStepItem> Steps { get; } = new()
    {
        new InstallStepItem(Loc.T("progress.step.files")),
        new InstallStepItem(Loc.T("progress.step.shortcuts")),
        new InstallStepItem(Loc.T("progress.step.registry")),
        new InstallStepItem(Loc.T("progress.step.finishing"))
    };

    public InstallProgressViewModel(
        NavigationService navigationService,
        PackageData package,
        string installPath,
        bool createDesktopShortcut,
        bool createStartMenuShortcut,
        InstallationWorkflow workflow,
        InstallationContextFactory contextFactory,
        ViewModelFactory viewModels)
    {
        _navigationService = navigationService;
        _package = package;
        _installPath = installPath;
        _createDesktopShortcut = createDesktopShortcut;
        _createStartMenuShortcut = createStartMenuShortcut;
        _workflow = workflow;
        _contextFactory = contextFactory;
        _viewModels = viewModels;

        CloseCommand = new RelayCommand(() => Application.Current.Shutdown());
        // Sets the step states before any progress arrives; at 0 the first step is active.
        UpdateSteps(0);
        // BeginInvoke defers the install until the dispatcher runs it, after this constructor has
        // returned.
        Application.Current.Dispatcher.BeginInvoke(StartInstallationAsync);
    }

    partial void OnProgressChanged(int value)
    {
        UpdateSteps(value);
    }

    partial void OnHasErrorChanged(bool value)
    {
        // Recomputed when the error flag changes, because the flag decides whether the current
        // step shows as Active or Pending.
        UpdateSteps(Progress);
    }

    private void UpdateSteps(int percent)
    {
        // Below 70 selects files, 70 to 84 shortcuts, 85 to 94 registry, 95 to 99 finishing, and
        // 100 or more marks every step done. For example, 80 gives index 1: step 0 is Done, step 1
        // Active, and steps 2 and 3 Pending.
        var activeIndex = percent >= 100
            ? Steps.Count
            : percent < 70
                ? 0
                : percent < 85
                    ? 1
                    : percent < 95
                        ? 2
                        : 3;

        for (var index = 0; index < Steps.Count; index++)
        {
            Steps[index].State = index < activeIndex
                ? InstallStepState.Done
                : index == activeIndex && !HasError
                    ? InstallStepState.Active
                    : InstallStepState.Pending;
        }
    }

    private async Task StartInstallationAsync()
    {
        try
        {
            IsInstalling = true;
            HasError = false;
            ErrorMessage = string.Empty;
            Status = Loc.T("progress.preparing");
            Progress = 1;
            // The run-after-install choice comes from the manifest, not from anything the user
            // picked.
            var context = _contextFactory.Create(
                _package,
                _installPath,
                _createDesktopShortcut,
                _createStartMenuShortcut,
                _package.Manifest.RunAfterInstall);

            // Task.Run keeps the workflow off the UI thread; ReportProgress posts its updates back
            // through the dispatcher.
            await Task.Run(() => _workflow.InstallAsync(
                context,
                ReportProgress));

            Progress = 100;
            Status = Loc.T("progress.done");
            _navigationService.Navigate(_viewModels.CreateFinish(context));
        }
        catch (Exception exception)
        {
            // Progress 0 together with HasError true leaves every step Pending, since the error
            // flag suppresses the Active state.
            Progress = 0;
            Status = Loc.T("progress.failed");
            ErrorMessage = exception.Message;
            HasError = true;
        }
        finally
        {
            IsInstalling = false;
        }
    }

    private void ReportProgress(int percent, string message)
    {
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () =>
        {
            // Out-of-range reports are clamped, so 120 shows as 100 and -5 shows as 0.
            Progress = Math.Clamp(percent, 0, 100);
            Status = message;
        });
    }
}
