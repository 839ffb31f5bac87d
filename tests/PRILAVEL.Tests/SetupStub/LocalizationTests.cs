/*
 * Checks the string tables behind Loc: lookups fall back from a missing language to English and
 * then to the key itself, formatting is lenient, and the language can be switched for the whole
 * process. The test restores English at the end.
 */
using PRILAVEL.SetupStub.Localization;

namespace PRILAVEL.Tests.SetupStub;

public sealed class LocalizationTests
{
    [Fact]
    public void StringTable_FallsBackToEnglishThenTheKeyAndFormatsLeniently()
    {
        // "zz" has no table of its own, so its lookups fall back to English.
        var table = StringTable.Load(typeof(Loc).Assembly, "Locales.setup", "zz");

        Assert.Equal("Installation complete.", table.Get("progress.done"));
        Assert.Equal("no.such.key", table.Get("no.such.key"));
        Assert.Equal("5 of 7", table.Format("{0} of {1}", 5, 7));
        // With too few arguments, the format string comes back unchanged instead of throwing.
        Assert.Equal("{0} of {1}", table.Format("{0} of {1}", 5));
    }

    [Fact]
    public void Loc_SwitchesToTurkishAndFallsBackToEnglishWhereATableIsMissing()
    {
        try
        {
            // A code with a region part resolves to "tr".
            Loc.Instance.SetLanguage("tr_TR");
            Assert.Equal("tr", Loc.Instance.Current.Code);
            Assert.Equal("Kurulum tamamlandı.", Loc.T("progress.done"));
            // The indexer also accepts underscores in place of dots.
            Assert.Equal("Kurulum tamamlandı.", Loc.Instance["progress_done"]);
            Assert.Equal("App Kurulumuna Hoş Geldiniz", Loc.F("welcome.title", "App"));

            // There is no German table, so English is used.
            Loc.Instance.SetLanguage("de");
            Assert.Equal("Welcome to App Setup", Loc.F("welcome.title", "App"));
        }
        finally
        {
            Loc.Instance.SetLanguage("en");
        }
    }
}
