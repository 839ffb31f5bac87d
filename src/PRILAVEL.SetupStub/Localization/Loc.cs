/*
 * A process-wide singleton that holds the current Language and its StringTable. It serves strings
 * to XAML bindings through its indexer and to code through T and F. It starts with the system
 * language. SetLanguage swaps the table and then raises change events so that bound text and
 * layout direction refresh.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace PRILAVEL.SetupStub.Localization;

/// <summary>
/// Source of the user-visible strings, loaded from embedded JSON tables.
/// The indexer maps '_' to '.' in keys; a missing key shows the key itself.
/// </summary>
public sealed class Loc : INotifyPropertyChanged
{
    private const string ResourcePrefix = "Locales.setup";

    private StringTable _table;

    public static Loc Instance { get; } = new();

    public event PropertyChangedEventHandler? PropertyChanged;

    public Language Current { get; private set; }

    public FlowDirection FlowDirection => Current.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

    private Loc()
    {
        Current = Languages.FromSystem();
        _table = Load(Current);
    }

    /// <summary>
    /// LocExtension writes dots as underscores in its binding path, and this indexer turns them
    /// back. As a result, a key reached this way cannot contain a real underscore.
    /// </summary>
    public string this[string key] => _table.Get(key.Replace('_', '.'));

    /// <summary>Static accessor used by code-behind and converters.</summary>
    public static string T(string key) => Instance._table.Get(key);

    public static string F(string key, params object[] arguments) => Instance._table.Format(key, arguments);

    public void SetLanguage(string? code)
    {
        var language = Languages.Resolve(code);
        // Language is a record, so == compares values. Choosing the same language again skips the
        // reload and raises no events.
        if (language == Current) return;
        Current = language;
        _table = Load(language);
        // "Item[]" is the property name WPF listens for on indexer bindings. Raising it refreshes
        // every {loc:...} binding at once.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Current)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FlowDirection)));
    }

    private static StringTable Load(Language language)
        => StringTable.Load(Assembly.GetExecutingAssembly(), ResourcePrefix, language.Code);
}
