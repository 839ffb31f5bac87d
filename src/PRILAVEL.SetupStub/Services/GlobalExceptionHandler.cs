/*
 * Routes unhandled exceptions from the app domain, from unobserved tasks and from the WPF
 * dispatcher to the error reporter. A dispatcher exception is marked handled and then either shown
 * in a localized error box or, when dialogs are off, ends the application with exit code 1. The
 * other two kinds are only reported. Register reads Application.Current, so it needs the WPF
 * application to exist.
 */
using System.Windows;
using PRILAVEL.SetupStub.Localization;

namespace PRILAVEL.SetupStub.Services;

public sealed class GlobalExceptionHandler
{
    private readonly ErrorReportingService _errorReportingService;
    private bool _showDialogs = true;

    public GlobalExceptionHandler(ErrorReportingService errorReportingService)
    {
        _errorReportingService = errorReportingService;
    }

    public void Register(bool showDialogs = true)
    {
        _showDialogs = showDialogs;
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
    }

    private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        _errorReportingService.Report(e.Exception);
        // Marking the exception handled stops the dispatcher from terminating the app; without
        // dialogs, an explicit shutdown ends it instead.
        e.Handled = true;
        if (!_showDialogs)
        {
            Application.Current.Shutdown(1);
            return;
        }

        LocMessageBox.Show(
            e.Exception.ToString(),
            MessageBoxImage.Error,
            LocMessageBox.ProductTitle + " - " + Loc.T("error.title"));
    }

    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        if (e.ExceptionObject is Exception exception)
            _errorReportingService.Report(exception);
    }

    private void OnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        _errorReportingService.Report(e.Exception);
        // SetObserved stops the task exception from being escalated any further once it has been
        // reported.
        e.SetObserved();
    }
}
