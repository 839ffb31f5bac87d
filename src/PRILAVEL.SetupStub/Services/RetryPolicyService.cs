/*
 * Retries an async action and waits delayMs times 2^attempt after each failure, so the defaults
 * give waits of 500 then 1000 ms. The final attempt's exception propagates, and a count of zero or
 * less never runs the action.
 */
namespace PRILAVEL.SetupStub.Services;

public sealed class RetryPolicyService
{
    public async Task ExecuteAsync(Func<Task> action, int maxRetryCount = 3, int delayMs = 500)
    {
        for (var i = 0; i < maxRetryCount; i++)
        {
            try { await action(); return; }
            catch (Exception) when (i < maxRetryCount - 1) { await Task.Delay(delayMs * (int)Math.Pow(2, i)); }
        }
    }
}
