/*
 * Decides whether a candidate version is strictly above the last released one.
 */
namespace PRILAVEL.Packager.Domain.Packaging;

public enum ReleaseVersionStatus
{
    FirstRelease,
    Increased,
    NotIncreased
}

public static class ReleaseVersionPolicy
{
    public static ReleaseVersionStatus Compare(string? current, string? lastReleased)
    {
        // An empty or unparsable last release counts as a first release, even when the current
        // version cannot be parsed.
        if (string.IsNullOrWhiteSpace(lastReleased) ||
            !Version.TryParse(lastReleased.Trim(), out var previous))
        {
            return ReleaseVersionStatus.FirstRelease;
        }

        if (!Version.TryParse(current?.Trim(), out var candidate))
            return ReleaseVersionStatus.NotIncreased;

        return Normalize(candidate) > Normalize(previous)
            ? ReleaseVersionStatus.Increased
            : ReleaseVersionStatus.NotIncreased;
    }

    /// <summary>
    /// Missing build and revision parts read as -1; raising them to 0 makes "1.2" equal "1.2.0", so
    /// that pair gives NotIncreased.
    /// </summary>
    private static Version Normalize(Version version) =>
        new(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
}
