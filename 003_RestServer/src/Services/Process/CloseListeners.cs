/*
 * Process-wide shutdown signal: Stop cancels the shared token and sets a manual-reset event that
 * Queues.Wait also waits on, so every blocked consumer wakes at once. Reset clears the flag and
 * the event but leaves the token as it is.
 */
using RestServer.Services.Logging;
using System.Threading;

namespace RestServer.Services.Process
{
    public static class CloseListeners
    {
        private static readonly object SyncObject = new object();
        private static bool _cancel;

        static CloseListeners()
        {
            CancellationTokenSource = new CancellationTokenSource();
            ResetEventToken = new ManualResetEvent(false);
        }

        public static CancellationTokenSource CancellationTokenSource { get; private set; }

        public static void Stop()
        {
            // The token source is created only in the static constructor, so after Stop the token
            // stays cancelled even if Reset is called later.
            CancellationTokenSource?.Cancel();
            Cancel();
            Logger.Trace("KILL");
        }

        public static ManualResetEvent ResetEventToken { get; set; }

        public static void Cancel()
        {
            lock (SyncObject)
            {
                _cancel = true;
                // A manual-reset event stays signaled, releasing every current and later waiter
                // until Reset clears it.
                ResetEventToken.Set();
            }
        }

        public static void Reset()
        {
            lock (SyncObject)
            {
                _cancel = false;
                ResetEventToken.Reset();
            }
        }

        public static bool IsCancellationRequested()
        {
            return _cancel;
        }
    }
}
