/*
 * Turns an installation context into shortcut requests and passes the check and removal calls
 * unchanged to ShortcutBuilder.
 */
namespace PRILAVEL.SetupStub.Services;
public sealed class ShortcutIntegrationService(ShortcutBuilder shortcutBuilder)
{
    public void CreateShortcuts(InstallationContext context)
    {
        // Both paths are built from the install directory, so shortcuts point at the installed
        // files. A null IconFile gives a null icon path, which leaves the default icon.
        var targetExe = Path.Combine(context.InstallDirectory, context.MainExecutable);
        var iconPath = context.IconFile is null
            ? null
            : Path.Combine(context.InstallDirectory, context.IconFile);

        // Each kind of shortcut is created only when the context asks for it, and always in the
        // context's per-user or all-users scope.
        if (context.DesktopShortcut)
        {
            shortcutBuilder.CreateDesktopShortcut(targetExe, context.ApplicationName, iconPath, context.PerUser);
        }

        if (context.StartMenuShortcut)
        {
            shortcutBuilder.CreateStartMenuShortcut(targetExe, context.ApplicationName, iconPath, context.PerUser);
        }
    }

    public bool HasDesktopShortcut(string applicationName, bool perUser) =>
        shortcutBuilder.HasDesktopShortcut(applicationName, perUser);

    public bool HasStartMenuShortcut(string applicationName, bool perUser) =>
        shortcutBuilder.HasStartMenuShortcut(applicationName, perUser);

    public void RemoveShortcuts(string applicationName, bool perUser) =>
        shortcutBuilder.RemoveShortcuts(applicationName, perUser);
}
