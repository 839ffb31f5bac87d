namespace PRILAVEL.SetupStub.Localization;

/// <summary>A selectable language, named in its own script.</summary>
public sealed record Language(string Code, string NativeName, string EnglishName, string Flag, bool IsRightToLeft = false)
{
    /// <summary>
    /// Flag names the image file and can differ from Code, for example "bd" for Bengali.
    /// </summary>
    public string FlagPath => $"pack://application:,,,/Resources/Flags/{Flag}.png";
}
