/*
 * Checks how the setup stub builds and reads its command line: quoting arguments by the Windows
 * rules, finding switch values, and carrying the install choices across the relaunch with
 * administrator rights.
 */
using PRILAVEL.SetupStub.Services;

namespace PRILAVEL.Tests.SetupStub;

public sealed class StartupArgumentTests
{
    private readonly StartupArgumentProcessor _arguments = new();

    [Fact]
    public void Quote_FollowsTheWindowsCommandLineRules()
    {
        Assert.Equal("plain", StartupArgumentProcessor.Quote("plain"));
        Assert.Equal("\"\"", StartupArgumentProcessor.Quote(""));
        // The trailing backslash is doubled inside quotes, so it cannot escape the closing quote.
        Assert.Equal("\"C:\\x y\\\\\"", StartupArgumentProcessor.Quote("C:\\x y\\"));
        // The backslashes before an embedded quote are doubled and the quote is escaped, while a
        // lone backslash in the middle stays single.
        Assert.Equal("\"a\\b\\\\\\\"\"", StartupArgumentProcessor.Quote("a\\b\\\""));
        // Only the argument that contains a space is quoted, and /ELEVATED is added at the end.
        Assert.Equal("/SILENT \"/DIR=C:\\A B\" /ELEVATED", _arguments.BuildElevatedArguments(["/SILENT", "/DIR=C:\\A B"]));
    }

    [Fact]
    public void GetValue_MatchesTheFirstNameIgnoringCaseAndQuotes()
    {
        string[] args = ["/verysilent", "/dir= \"C:\\A B\" ", "/DIR=second", "/REPORTX=no"];

        // The first /DIR wins, matched without regard to case, with the spaces and quotes around
        // its value removed.
        Assert.Equal("C:\\A B", _arguments.GetValue(args, "/DIR"));
        // "/REPORTX" must not count as "/REPORT".
        Assert.Null(_arguments.GetValue(args, "/REPORT"));
        Assert.True(_arguments.IsSilentMode(args));
        Assert.False(_arguments.IsUpdateMode(args));
    }

    [Fact]
    public void ResumeInstallOptions_SurviveTheElevatedRelaunch()
    {
        var options = new ResumeInstallOptions("C:\\Program Files\\App", true, false, "tr");

        Assert.Equal("/ELEVATED \"/DIR=C:\\Program Files\\App\" /DESKTOP=1 /STARTMENU=0 /LANG=tr", options.ToArguments());
        string[] relaunched = ["/ELEVATED", "/DIR=C:\\Program Files\\App", "/DESKTOP=1", "/STARTMENU=0", "/LANG=tr"];
        Assert.Equal(options, ResumeInstallOptions.TryParse(relaunched, _arguments));
        // Without /ELEVATED there is nothing to resume, and an argument list missing /STARTMENU
        // and /LANG also gives null.
        Assert.Null(ResumeInstallOptions.TryParse(relaunched[1..], _arguments));
        Assert.Null(ResumeInstallOptions.TryParse(["/ELEVATED", "/DIR=C:\\App", "/DESKTOP=1"], _arguments));
    }
}
