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
