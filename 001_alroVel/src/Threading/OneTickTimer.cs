using System;
using System.Reflection;
using System.Threading;
using log4net;

namespace alroVel.Threading
{
    /// <summary>
    /// Periodic timer whose ticks never overlap: the next period starts only when the callback of
    /// the previous tick has returned.
    /// </summary>
    public class OneTickTimer : IDisposable
    {
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());
        private readonly TimerCallback callback;
        private readonly int period;
        private readonly Timer timer;
        private bool disposed;

        public OneTickTimer(TimerCallback callback, int period)
        {
            this.callback = callback;
            this.period = period;
            timer = new Timer(Tick);
        }

        /// <summary>
        /// Starts ticking after dueTime milliseconds.
        /// </summary>
        public void Start(int dueTime)
        {
            lock (timer)
            {
                if (!disposed)
                    timer.Change(dueTime, Timeout.Infinite);
            }
        }

        private void Tick(object state)
        {
            try
            {
                callback(state);
            }
            catch (Exception ex)
            {
                log.Error("Timer tick failed", ex);
            }
            Start(period);
        }

        public void Dispose()
        {
            lock (timer)
            {
                disposed = true;
                timer.Dispose();
            }
        }
    }
}
