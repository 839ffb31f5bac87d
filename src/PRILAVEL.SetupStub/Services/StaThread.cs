namespace PRILAVEL.SetupStub.Services;

/// <summary>Runs work on a dedicated STA thread; the returned task completes when it finishes.</summary>
internal static class StaThread
{
    /// <summary>
    /// COM objects such as shell shortcuts need an STA thread, which thread-pool threads are not.
    /// </summary>
    public static Task RunAsync(Action action)
    {
        // Continuations run asynchronously so awaiting code does not run on this short-lived STA
        // thread.
        var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var thread = new Thread(() =>
        {
            try { action(); completion.SetResult(); }
            catch (Exception ex) { completion.SetException(ex); }
        });
        thread.SetApartmentState(ApartmentState.STA);
        // A background thread does not keep the process alive on exit.
        thread.IsBackground = true;
        thread.Start();
        return completion.Task;
    }
}
