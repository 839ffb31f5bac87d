/*
 * Throws UnauthorizedAccessException with the localized "error.needAdmin" text unless the
 * elevation manager reports administrator rights.
 */
using PRILAVEL.SetupStub.Localization;

namespace PRILAVEL.SetupStub.Services;

public sealed class UacBootstrapper
{
    private readonly ElevationManager _elevationManager;

    public UacBootstrapper(ElevationManager elevationManager)
    {
        _elevationManager = elevationManager;
    }

    public void EnsureAdministrator()
    {
        if (_elevationManager.IsAdministrator())
        {
            return;
        }
        throw new UnauthorizedAccessException(Loc.T("error.needAdmin"));
    }
}
