/*
 * Tests the package rules one at a time: application names, version strings, SHA-256 text,
 * relative paths inside a package, folder names made from an application name, and the comparison
 * of a new release's version with the previous one.
 */
using PRILAVEL.Packager.Domain.Packaging;

namespace PRILAVEL.Tests.Domain;

public sealed class PackageRulesTests
{
    [Fact]
    public void AppNames_RejectWhatWindowsWouldAlter()
    {
        Assert.True(PackageRules.IsValidAppName("My App 2"));
        // A name at exactly the length limit is accepted; the last case below adds one character
        // and must fail.
        Assert.True(PackageRules.IsValidAppName(new string('a', PackageRules.MaxAppNameLength)));
        // Blank names, leading or trailing spaces, a trailing dot and a path separator all fail.
        foreach (var name in new[] { "", "   ", " App", "App ", "App.", "A/B", new string('a', PackageRules.MaxAppNameLength + 1) })
            Assert.False(PackageRules.IsValidAppName(name), name);
    }

    [Fact]
    public void Versions_NeedTwoToFourNumericParts()
    {
        Assert.True(PackageRules.IsValidVersion("1.0"));
        // Surrounding spaces are allowed, so the version is trimmed before it is checked.
        Assert.True(PackageRules.IsValidVersion(" 1.2.3.4 "));
        Assert.False(PackageRules.IsValidVersion("1"));
        Assert.False(PackageRules.IsValidVersion("v1.0"));
        Assert.False(PackageRules.IsValidVersion("1.2.3.4.5"));
    }

    [Fact]
    public void Sha256_IsSixtyFourHexDigitsInEitherCase()
    {
        Assert.True(PackageRules.IsValidSha256(new string('F', 32) + new string('0', 32)));
        Assert.False(PackageRules.IsValidSha256(new string('a', 63)));
        Assert.False(PackageRules.IsValidSha256(new string('z', 64)));
        Assert.False(PackageRules.IsValidSha256(null));
    }

    [Fact]
    public void RelativePaths_MayNotClimbOrBeRooted()
    {
        Assert.True(PackageRules.IsSafeRelativePath("bin/app.exe"));
        // A leading "./" and mixed separators are fine, as long as the path neither climbs nor is
        // rooted.
        Assert.True(PackageRules.IsSafeRelativePath("./bin\\app.exe"));
        foreach (var path in new[] { "", "../app.exe", "bin/../../app.exe", "bin\\..\\app.exe", Path.GetFullPath("app.exe") })
            Assert.False(PackageRules.IsSafeRelativePath(path), path);
    }

    [Fact]
    public void ToSafeName_ReplacesInvalidCharactersAndFallsBack()
    {
        Assert.Equal("A_B", PackageRules.ToSafeName("A/B"));
        // Spaces and trailing dots are stripped, and a name that ends up empty, or is null,
        // becomes "Application".
        Assert.Equal("App", PackageRules.ToSafeName(" App.. "));
        Assert.Equal("Application", PackageRules.ToSafeName("..."));
        Assert.Equal("Application", PackageRules.ToSafeName(null!));
    }

    [Fact]
    public void ReleaseVersionPolicy_ComparesNormalizedVersions()
    {
        // No previous version, or one that does not parse, counts as a first release.
        Assert.Equal(ReleaseVersionStatus.FirstRelease, ReleaseVersionPolicy.Compare("1.0", null));
        Assert.Equal(ReleaseVersionStatus.FirstRelease, ReleaseVersionPolicy.Compare("1.0", "latest"));
        Assert.Equal(ReleaseVersionStatus.Increased, ReleaseVersionPolicy.Compare("1.0.0.1", " 1.0 "));
        Assert.Equal(ReleaseVersionStatus.NotIncreased, ReleaseVersionPolicy.Compare("1.0", "1.0.0.0"));
        Assert.Equal(ReleaseVersionStatus.NotIncreased, ReleaseVersionPolicy.Compare("0.9", "1.0"));
        Assert.Equal(ReleaseVersionStatus.NotIncreased, ReleaseVersionPolicy.Compare("next", "1.0"));
    }
}
