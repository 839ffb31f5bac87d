using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;
using PRILAVEL.SetupStub.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace PRILAVEL.SetupStub.DependencyInjection;

/// <summary>
/// Provides extension methods for registering SetupStub services with dependency injection.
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
        // Register PackageData instance (required for dependent services)
        services.AddSingleton(package);

        // Register NavigationService as singleton to maintain current screen state
        services.AddSingleton<NavigationService>();

        // Register ViewModelFactory as singleton because every page shares it
        services.AddSingleton<ViewModelFactory>();

        // Register StartupArgumentProcessor (no dependencies)
        services.AddSingleton<StartupArgumentProcessor>();

        // Register LoggingService (no dependencies)
        services.AddSingleton<LoggingService>();

        // Register ErrorReportingService (depends on LoggingService)
        services.AddSingleton<ErrorReportingService>();

        // Register GlobalExceptionHandler (depends on ErrorReportingService)
        services.AddSingleton<GlobalExceptionHandler>();

        // Register PackageExtractor (no dependencies)
        services.AddSingleton<PackageExtractor>();

        // Register RetryPolicyService (no dependencies)
        services.AddSingleton<RetryPolicyService>();

        // Register FileInstaller (depends on RetryPolicyService)
        services.AddSingleton<FileInstaller>();

        // Register InstallPathValidator (no dependencies)
        services.AddSingleton<InstallPathValidator>();

        // Register InstallationContextFactory (no dependencies)
        services.AddSingleton<InstallationContextFactory>();

        // Register ElevationManager (no dependencies)
        services.AddSingleton<ElevationManager>();

        // Register UacBootstrapper (depends on ElevationManager)
        services.AddSingleton<UacBootstrapper>();

        // Register ShortcutBuilder (no dependencies)
        services.AddSingleton<ShortcutBuilder>();

        // Register ShortcutIntegrationService (depends on ShortcutBuilder)
        services.AddSingleton<ShortcutIntegrationService>();

        // Register RollbackManager (no dependencies)
        services.AddSingleton<RollbackManager>();

        // Register RollbackIntegrationService (depends on RollbackManager)
        services.AddSingleton<RollbackIntegrationService>();

        // Register ProcessDetector (no dependencies)
        services.AddSingleton<ProcessDetector>();

        // Register ProcessTerminator (no dependencies)
        services.AddSingleton<ProcessTerminator>();

        // Register LockedFileHandler (no dependencies)
        services.AddSingleton<LockedFileHandler>();

        // Register RegistryUninstallWriter (no dependencies)
        services.AddSingleton<RegistryUninstallWriter>();

        // Register UninstallRegistryCleaner (no dependencies)
        services.AddSingleton<UninstallRegistryCleaner>();

        // Register UninstallRegistrationService (depends on RegistryUninstallWriter)
        services.AddSingleton<UninstallRegistrationService>();

        // Register LegacyInstallRemover (no dependencies)
        services.AddSingleton<LegacyInstallRemover>();

        // Register UninstallerBuilder (no dependencies)
        services.AddSingleton<UninstallerBuilder>();

        // Register UninstallerIntegrationService (depends on UninstallerBuilder)
        services.AddSingleton<UninstallerIntegrationService>();

        // Register InstallationWorkflow as transient (newly created per installation operation)
        services.AddTransient<InstallationWorkflow>();

        // Register SilentInstallWorkflow as transient (newly created per silent installation with no UI)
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
