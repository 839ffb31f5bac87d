/*
 * Starts the setup program. It reads the command-line arguments, sets the UI language and loads
 * the setup package, then runs in either silent or interactive mode. In silent mode it first
 * checks that the manifest allows a silent install. For a per-machine package it may then relaunch
 * itself with admin rights and return the child process's exit code. Otherwise it builds the
 * service container, registers the exception handler, and then either runs the silent workflow or
 * shows the main window. Every path ends in a Shutdown call with an exit code, and the container
 * is disposed on exit.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using PRILAVEL.SetupStub.DependencyInjection;
using PRILAVEL.SetupStub.Localization;
using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;
using PRILAVEL.SetupStub.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace PRILAVEL.SetupStub
{
    public partial class App : Application
    {
        /// <summary>
        /// Exit code used when the silent switch is given but the manifest does not allow a silent
        /// install.
        /// </summary>
        private const int SilentInstallDisabledExitCode = 2;
        /// <summary>
        /// Exit code used when TryStartElevated reports that no elevated process was started.
        /// </summary>
        private const int ElevationCancelledExitCode = 3;

        private ServiceProvider? _services;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var arguments = new StartupArgumentProcessor();
            bool silent = arguments.IsSilentMode(e.Args);
            Loc.Instance.SetLanguage(arguments.GetValue(e.Args, "/LANG"));

            PackageData? package = LoadPackage(silent);
            // LoadPackage has already called Shutdown(1) and shown any message, so startup simply
            // stops here.
            if (package == null)
            {
                return;
            }

            if (silent)
            {
                if (!package.Manifest.SilentInstallSupported)
                {
                    Shutdown(SilentInstallDisabledExitCode);
                    return;
                }

                // Only per-machine packages are relaunched; when this returns true, this process
                // has already asked to shut down with the elevated child's exit code.
                if (!package.Manifest.PerUser && TryRelaunchElevated(arguments, e.Args))
                {
                    return;
                }
            }

            var services = new ServiceCollection();
            services.AddSetupStub(package);
            _services = services.BuildServiceProvider();
            // The argument is true only for interactive runs.
            _services.GetRequiredService<GlobalExceptionHandler>().Register(!silent);

            if (silent)
            {
                // The task is discarded so that OnStartup can return, but the finally block in
                // RunSilentInstallAsync still ends the app with an exit code.
                _ = RunSilentInstallAsync(package, e.Args);
                return;
            }

            // Resume options are parsed only for interactive runs.
            ResumeInstallOptions? resume = ResumeInstallOptions.TryParse(e.Args, arguments);
            new MainWindow(
                _services.GetRequiredService<NavigationService>(),
                _services.GetRequiredService<ViewModelFactory>(),
                package,
                resume).Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _services?.Dispose();
            base.OnExit(e);
        }

        private bool TryRelaunchElevated(StartupArgumentProcessor arguments, string[] args)
        {
            var elevation = new ElevationManager();
            // An instance that was already relaunched continues in-process even without admin
            // rights, rather than relaunching again.
            if (elevation.IsAdministrator() || arguments.IsElevatedRelaunch(args))
            {
                return false;
            }

            // Stays 1 if starting the process throws one of the caught exceptions or yields a null
            // process.
            int exitCode = 1;
            try
            {
                if (elevation.TryStartElevated(arguments.BuildElevatedArguments(args), out Process? process))
                {
                    using (process)
                    {
                        process?.WaitForExit();
                        // The child's exit code becomes this process's exit code.
                        exitCode = process?.ExitCode ?? 1;
                    }
                }
                else
                {
                    exitCode = ElevationCancelledExitCode;
                }
            }
            catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
            {
            }

            // Returns true for every path past the first check, including failures, so the caller
            // never continues startup after Shutdown.
            Shutdown(exitCode);
            return true;
        }

        private PackageData? LoadPackage(bool silent)
        {
            try
            {
                return new SetupPackageReader().Read();
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is IOException || ex is UnauthorizedAccessException)
            {
                // Silent runs show no dialog and report the failure only through exit code 1.
                if (!silent)
                {
                    LocMessageBox.Show(Loc.T("error.package") + "\n\n" + ex.Message, MessageBoxImage.Error, null);
                }

                Shutdown(1);
                return null;
            }
        }

        private async Task RunSilentInstallAsync(PackageData package, string[] args)
        {
            int exitCode = 1;
            try
            {
                exitCode = await _services!.GetRequiredService<SilentInstallWorkflow>().ExecuteAsync(package, args);
            }
            finally
            {
                // Runs even if the workflow throws, in which case the exit code stays 1.
                Shutdown(exitCode);
            }
        }
    }
}
