using CommunityToolkit.Mvvm.ComponentModel;

namespace PRILAVEL.SetupStub.Localization;

/// <summary>Observable wrapper around a language that tracks whether it is the current one.</summary>
public sealed partial class LanguageOption : ObservableObject
{
    /// <summary>
    /// Generates an IsCurrent property that raises change notification, for highlighting the active
    /// language.
    /// </summary>
    [ObservableProperty]
    private bool isCurrent;

    public LanguageOption(Language language)
    {
        Language = language;
    }

    public Language Language { get; }
}
