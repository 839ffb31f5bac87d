using PRILAVEL.SetupStub.Localization;

namespace PRILAVEL.Tests.SetupStub;

public sealed class LocalizationTests
{
    [Fact]
    public void StringTable_FallsBackToEnglishThenTheKeyAndFormatsLeniently()
    {
        var table = StringTable.Load(typeof(Loc).Assembly, "Locales.setup", "zz");

        Assert.Equal("Installation complete.", table.Get("progress.done"));
        Assert.Equal("no.such.key", table.Get("no.such.key"));
        Assert.Equal("5 of 7", table.Format("{0} of {1}", 5, 7));
        Assert.Equal("{0} of {1}", table.Format("{0} of {1}", 5));
    }
}
