/*
 * Markup extensions that turn a string key into a one-way binding against Loc.Instance, so the
 * text updates when the language changes. LocExtension binds the Loc indexer. LocFormatExtension
 * builds a MultiBinding whose first input is Loc.Current and whose other input is an optional
 * argument binding. LocFormatConverter then formats the key through Loc.F.
 */
using System.Windows.Data;
using System.Windows.Markup;

namespace PRILAVEL.SetupStub.Localization;

/// <summary>{loc:Loc install.title} — binds through Loc.Instance[...] so it refreshes on language change.</summary>
[MarkupExtensionReturnType(typeof(string))]
public sealed class LocExtension : MarkupExtension
{
    public LocExtension()
    {
    }

    public LocExtension(string key)
    {
        Key = key;
    }

    [ConstructorArgument("key")]
    public string Key { get; set; } = string.Empty;

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // For example, the key "install.title" becomes the path "[install_title]". Dots would
        // otherwise be read as property-path separators, and the Loc indexer converts the
        // underscores back.
        return new Binding($"[{Key.Replace('.', '_')}]")
        {
            Source = Loc.Instance,
            Mode = BindingMode.OneWay
        }.ProvideValue(serviceProvider);
    }
}

/// <summary>{loc:LocFormat key={...}} with positional arguments — reacts to language changes.</summary>
[MarkupExtensionReturnType(typeof(string))]
public sealed class LocFormatExtension : MarkupExtension
{
    public string Key { get; set; } = string.Empty;

    public BindingBase? Arg0 { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var binding = new MultiBinding
        {
            Converter = LocFormatConverter.Instance,
            ConverterParameter = Key,
            Mode = BindingMode.OneWay
        };
        // The Loc.Current binding only makes the MultiBinding re-evaluate when the language
        // changes. Its value is dropped in Convert by Skip(1).
        binding.Bindings.Add(new Binding(nameof(Loc.Current)) { Source = Loc.Instance });
        // Only one positional argument is supported, so a template can use {0} but not {1}.
        if (Arg0 != null) binding.Bindings.Add(Arg0);
        return binding.ProvideValue(serviceProvider);
    }
}

internal sealed class LocFormatConverter : System.Windows.Data.IMultiValueConverter
{
    public static LocFormatConverter Instance { get; } = new();

    public object Convert(object[] values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // An argument that has not resolved yet arrives as UnsetValue and is replaced by an empty
        // string before formatting.
        var arguments = values.Skip(1).Select(value => value == System.Windows.DependencyProperty.UnsetValue ? string.Empty : value).ToArray();
        return Loc.F((string)parameter!, arguments);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException();
}
