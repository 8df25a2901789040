using System;

namespace alroVel.Synchronization
{
    /// <summary>
    /// Marks a property that is (true) or is not (false) taken over from the backend's copy.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class dravivioSynchronizationMarkAttribute : Attribute
    {
        public dravivioSynchronizationMarkAttribute(bool synchronize)
        {
            Synchronize = synchronize;
        }

        public bool Synchronize { get; }
    }
}
