using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using PRILAVEL.SetupStub.Models;
using PRILAVEL.SetupStub.Services;

namespace PRILAVEL.SetupStub.ViewModels;

/// <summary>
/// State of an individual installation step.
/// </summary>
public enum InstallStepState
{
    /// <summary>The step has not yet started.</summary>
    Pending,

    /// <summary>The step is currently executing.</summary>
    Active,

    /// <summary>The step has completed successfully.</summary>
    Done
}

/// <summary>
/// One row of the progress page's step list.
/// </summary>
public sealed partial class InstallStepItem : ObservableObject
{
    [ObservableProperty]
    private InstallStepState state;

    public InstallStepItem(string title)
    {
        Title = title;
    }

    public string Title { get; }
}
