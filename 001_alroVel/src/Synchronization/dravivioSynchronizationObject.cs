using System;
using System.ComponentModel;
using alroVel.IO;
using alroVel.Threading;

namespace alroVel.Synchronization
{
    /// <summary>
    /// An object kept in step with the backend by its synchronizer, at most once per
    /// SynchronizationPeriod after a success, and stored by whoever listens to onSave. Serializes to
    /// XML (its public read-write properties).
    /// </summary>
    public abstract class dravivioSynchronizationObject : INotifyPropertyChanged, dravivioIStorable
    {
        private DateTime lastSynchronization = DateTime.MinValue;
        private OneTickTimer timer;

        protected dravivioSynchronizer _synchronizer;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the object is to be stored.
        /// </summary>
        public event GenericValueAction<dravivioIStorable> onSave;

        public abstract TimeSpan SynchronizationPeriod { get; }

        /// <summary>
        /// Creates _synchronizer.
        /// </summary>
        protected abstract void CreateSynchronizer();

        protected virtual bool ShouldSynchronizeSelf()
        {
            return DateTime.UtcNow - lastSynchronization >= SynchronizationPeriod;
        }

        /// <summary>
        /// Starts the synchronizer when ShouldSynchronizeSelf says so; false when nothing started.
        /// </summary>
        public bool Synchronize()
        {
            if (!ShouldSynchronizeSelf())
                return false;
            if (_synchronizer == null)
            {
                CreateSynchronizer();
                _synchronizer.SynchronizationFinished += Synchronizer_SynchronizationFinished;
            }
            return _synchronizer.Synchronize();
        }

        /// <summary>
        /// Calls Synchronize now and then every checkPeriod.
        /// </summary>
        public void StartSynchronization(TimeSpan checkPeriod)
        {
            timer = new OneTickTimer(state => Synchronize(), (int)checkPeriod.TotalMilliseconds);
            timer.Start(0);
        }

        private void Synchronizer_SynchronizationFinished(dravivioSynchronizer sender, bool success)
        {
            if (success)
                lastSynchronization = DateTime.UtcNow;
        }

        /// <summary>
        /// Stores the object without starting a synchronization.
        /// </summary>
        public void SaveWithoutSynchronization()
        {
            onSave?.Invoke(this);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
