using System.Collections.Generic;
using alroVel.IO;
using alroVel.User;

namespace alroVel.Synchronization
{
    /// <summary>
    /// A list of one user's items kept in step with the backend by its synchronizer, and stored by
    /// whoever listens to onSave (as JSON, a plain array).
    /// </summary>
    public class dravivioSynchronizableCollection<T> : List<T>, dravivioIStorable
    {
        protected dravivioSynchronizer _synchronizer;

        public dravivioSynchronizableCollection(dravivioUser listOwner)
        {
            ListOwner = listOwner;
        }

        public dravivioUser ListOwner { get; private set; }

        /// <summary>
        /// Raised when the list is to be stored.
        /// </summary>
        public event GenericValueAction<dravivioIStorable> onSave;

        /// <summary>
        /// Starts the synchronizer; false when nothing started.
        /// </summary>
        public bool Synchronize()
        {
            return _synchronizer != null && _synchronizer.Synchronize();
        }

        /// <summary>
        /// Stores the list without starting a synchronization.
        /// </summary>
        public void SaveWithoutSynchronization()
        {
            onSave?.Invoke(this);
        }
    }
}
