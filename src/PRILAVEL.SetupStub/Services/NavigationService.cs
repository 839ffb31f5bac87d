using CommunityToolkit.Mvvm.ComponentModel;

namespace PRILAVEL.SetupStub.Services;

/// <summary>
/// Holds the page view model that the main window shows.
/// </summary>
public sealed partial class NavigationService : ObservableObject
{
    [ObservableProperty]
    private object? currentViewModel;

    public void Navigate(object viewModel)
    {
        CurrentViewModel = viewModel;
    }
}
