namespace alroVel.Synchronization
{
    /// <summary>
    /// Something kept in step with the backend that tells when a synchronization has ended.
    /// </summary>
    public interface dravivioISynchronizable
    {
        /// <summary>
        /// Raised at the end of each synchronization with its success.
        /// </summary>
        event TypedEventHandler<dravivioISynchronizable, bool> SynchronizationFinished;
    }
}
