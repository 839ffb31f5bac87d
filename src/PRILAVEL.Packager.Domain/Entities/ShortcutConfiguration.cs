/*
 * Shortcut choices, both off by default, copied unchanged into the manifest.
 */
namespace PRILAVEL.Packager.Domain.Entities;

public sealed class ShortcutConfiguration
{
    public bool DesktopShortcut { get; set; }
    public bool StartMenuShortcut { get; set; }
}
