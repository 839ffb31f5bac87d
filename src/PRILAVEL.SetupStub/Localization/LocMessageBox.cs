using System.Windows;

namespace PRILAVEL.SetupStub.Localization;

/// <summary>
/// MessageBox that uses RightAlign + RtlReading when the current language is right-to-left.
/// </summary>
public static class LocMessageBox
{
    public const string ProductTitle = "PRILAVEL Setup";

    public static void Show(string message, MessageBoxImage image, string? title = null)
    {
        // Right-to-left languages need both flags: RightAlign for layout and RtlReading for text
        // order.
        var options = Loc.Instance.Current.IsRightToLeft ? MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading : MessageBoxOptions.None;
        MessageBox.Show(message, title ?? ProductTitle, MessageBoxButton.OK, image, MessageBoxResult.OK, options);
    }
}
