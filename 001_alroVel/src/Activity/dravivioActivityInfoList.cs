/*
 * A user-owned, synchronizable collection of activity summaries. When constructed, it registers
 * itself with the given synchronizer, if there is one, as the object to synchronize.
 */
using alroVel.Synchronization;
using alroVel.User;

namespace alroVel.Activity
{
    public class dravivioActivityInfoList : dravivioSynchronizableCollection<dravivioActivityInfo>
    {
        #region Life cycle
        public dravivioActivityInfoList(dravivioUser listOwner, dravivioSynchronizer synchronizer) : base(listOwner)
        {
            _synchronizer = synchronizer;
            if (synchronizer != null)
                synchronizer.ObjectForSynchronization = this;
        }
        #endregion
    }
}
