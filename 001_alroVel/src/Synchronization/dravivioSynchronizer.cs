namespace alroVel.Synchronization
{
    /// <summary>
    /// Brings one object (ObjectForSynchronization) in step with the backend. A subclass starts its
    /// operations in Synchronize once the base has returned true, reports the end with
    /// SynchronizationSucceed or SynchronizationFail, and frees the operations in DeallocOperations.
    /// </summary>
    public class dravivioSynchronizer : dravivioEventRaiser
    {
        private dravivioWeakEvent<TypedEventHandler<dravivioSynchronizer, bool>> _SynchronizationFinished;

        public dravivioSynchronizer() { }

        public dravivioSynchronizer(object objectForSynchronization)
        {
            ObjectForSynchronization = objectForSynchronization;
        }

        /// <summary>
        /// Raised at the end of each synchronization with its success.
        /// </summary>
        public event TypedEventHandler<dravivioSynchronizer, bool> SynchronizationFinished
        {
            add { _SynchronizationFinished += value; }
            remove { _SynchronizationFinished -= value; }
        }

        public object ObjectForSynchronization { get; set; }

        public virtual bool SynchronizationRunning
        {
            get { return false; }
        }

        /// <summary>
        /// False when there is nothing to do: no object, or a synchronization is still running.
        /// </summary>
        public virtual bool Synchronize()
        {
            return ObjectForSynchronization != null && !SynchronizationRunning;
        }

        protected virtual void DeallocOperations() { }

        protected void SynchronizationFail()
        {
            Finish(false);
        }

        protected void SynchronizationSucceed()
        {
            Finish(true);
        }

        private void Finish(bool success)
        {
            DeallocOperations();
            CallEvent(_SynchronizationFinished, this, success);
        }
    }
}
