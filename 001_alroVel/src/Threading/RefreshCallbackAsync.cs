using System;
using System.Reflection;
using System.Threading.Tasks;

namespace alroVel.Threading
{
    /// <summary>
    /// Runs a callback on request, one run at a time: requests made while it runs are merged into
    /// one more run after it. The task of Invoke ends when a run that started after the request
    /// has ended.
    /// </summary>
    public class RefreshCallbackAsync
    {
        private static readonly log4net.ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());
        private readonly Func<Task> callback;
        private readonly object sync = new object();
        private Task running;
        private bool requested;

        public RefreshCallbackAsync(Func<Task> callback)
        {
            this.callback = callback;
        }

        public Task Invoke()
        {
            lock (sync)
            {
                requested = true;
                if (running == null)
                    running = Task.Run(RunAsync);
                return running;
            }
        }

        private async Task RunAsync()
        {
            while (true)
            {
                lock (sync)
                {
                    if (!requested)
                    {
                        running = null;
                        return;
                    }
                    requested = false;
                }

                try
                {
                    await callback();
                }
                catch (Exception ex)
                {
                    log.Error("Refresh callback failed.", ex);
                }
            }
        }
    }
}
