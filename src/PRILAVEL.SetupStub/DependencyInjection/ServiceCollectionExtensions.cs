using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;
using PRILAVEL.SetupStub.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace PRILAVEL.SetupStub.DependencyInjection;

/// <summary>
/// Provides extension methods for registering SetupStub services with dependency injection.
/// Implements REQ-3.7.4.2 for service registration extension methods.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers all SetupStub services including navigation and view model factory.
    /// Requires an initial PackageData instance to be provided.
    /// </summary>
    /// <param name="services">The service collection to configure.</param>
    /// <param name="package">The initial package data.</param>
    /// <returns>The configured service collection for chaining.</returns>
    public static IServiceCollection AddSetupStub(
        this IServiceCollection services,
        PackageData package)
    {
        // Register PackageData instance (required for dependent services per REQ-3.10.1.1)
        services.AddSingleton(package);

        // Register NavigationService as singleton to maintain current screen state
        services.AddSingleton<NavigationService>();

        // Register ViewModelFactory as singleton because it maintains the screen factory dictionary
        services.AddSingleton<ViewModelFactory>();

        // Register StartupArgumentProcessor (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<StartupArgumentProcessor>();

        // Register LoggingService (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<LoggingService>();

        // Register ErrorReportingService (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<ErrorReportingService>();

        // Register GlobalExceptionHandler (depends on LoggingService and ErrorReportingService)
        services.AddSingleton<GlobalExceptionHandler>();

        // Register PackageExtractor (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<PackageExtractor>();

        // Register RetryPolicyService (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<RetryPolicyService>();

        // Register FileInstaller (depends on RetryPolicyService)
        services.AddSingleton<FileInstaller>();

        // Register InstallPathValidator (depends on IDialogService)
        services.AddSingleton<InstallPathValidator>();

        // Register InstallationContextFactory (depends on PackageData and InstallPathValidator)
        services.AddSingleton<InstallationContextFactory>();

        // Register ElevationManager (depends on StartupArgumentProcessor and IDialogService)
        services.AddSingleton<ElevationManager>();

        // Register UacBootstrapper (depends on PackageData and StartupArgumentProcessor)
        services.AddSingleton<UacBootstrapper>();

        // Register ShortcutBuilder (depends on WshShellInteropLoader)
        services.AddSingleton<ShortcutBuilder>();

        // Register ShortcutIntegrationService (depends on ShortcutBuilder and PackageData)
        services.AddSingleton<ShortcutIntegrationService>();

        // Register RollbackManager (depends on PackageData)
        services.AddSingleton<RollbackManager>();

        // Register RollbackIntegrationService (depends on RollbackManager and PackageData)
        services.AddSingleton<RollbackIntegrationService>();

        // Register ProcessDetector (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<ProcessDetector>();

        // Register ProcessTerminator (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<ProcessTerminator>();

        // Register LockedFileHandler (depends on ProcessDetector)
        services.AddSingleton<LockedFileHandler>();

        // Register RegistryUninstallWriter (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<RegistryUninstallWriter>();

        // Register UninstallRegistryCleaner (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<UninstallRegistryCleaner>();

        // Register UninstallRegistrationService (depends on RegistryUninstallWriter and PackageData)
        services.AddSingleton<UninstallRegistrationService>();

        // Register LegacyInstallRemover (depends on UninstallRegistryCleaner and FileCleanup)
        services.AddSingleton<LegacyInstallRemover>();

        // Register UninstallerBuilder (no dependencies per REQ-3.10.1.1)
        services.AddSingleton<UninstallerBuilder>();

        // Register UninstallerIntegrationService (depends on UninstallerBuilder and PackageData)
        services.AddSingleton<UninstallerIntegrationService>();

        // Register InstallationWorkflow as transient (newly created per installation operation per REQ-3.10.1.1)
        services.AddTransient<InstallationWorkflow>();

        // Register SilentInstallWorkflow as transient (newly created per --silent installation with no UI per REQ-3.10.2.1)
        services.AddTransient<SilentInstallWorkflow>();

        // Every service here is a singleton except the two workflows, so each install run gets a
        // new workflow while sharing the same PackageData, NavigationService and other services.
        // Resolving a workflow therefore reuses the one instance of each service it depends on.
        // Registering a workflow as a singleton would carry its state from one run into the next,
        // and a singleton holding a workflow would keep that first instance for its whole
        // lifetime. Registration order does not affect resolution, because the container builds
        // dependencies by constructor type when a service is first requested. A dependency that is
        // left unregistered surfaces only when a service needing it is resolved, not here. The
        // package argument is registered as a fixed instance, so every consumer sees that same
        // object for the life of the provider. Calling this method twice adds duplicate
        // registrations, and the last one registered wins when a single service is resolved.
        return services;
    }
}
