using System;
using System.Threading.Tasks;
using alroVel.User;

namespace alroVel.Activity
{
    /// <summary>
    /// The activities of one user: the list of their summaries, kept in step with the backend, and
    /// the whole activities, recorded, imported to the backend, loaded or downloaded.
    /// </summary>
    public abstract class dravivioActivityManager
    {
        protected dravivioActivityManager(dravivioUser user)
        {
            User = user;
        }

        public dravivioUser User { get; private set; }

        public event EventHandler ActivityAdded;
        public event EventHandler ActivityRemoved;

        public abstract dravivioActivityInfoList ActivityInfos { get; }

        /// <summary>
        /// A new activity of the user, not yet in the list.
        /// </summary>
        public abstract dravivioActivity CreateNewActivity();

        /// <summary>
        /// Deletes the activity here; a copy the backend has stays there.
        /// </summary>
        public abstract void DeleteActivityLocal(dravivioActivity activity);

        /// <summary>
        /// Saves the activity into the list and sends it to the backend.
        /// </summary>
        public abstract Task ImportActivity(dravivioActivity activity);

        /// <summary>
        /// Sends again the activities whose import did not reach the backend.
        /// </summary>
        public abstract Task ImportAllTrainings();

        /// <summary>
        /// The whole activity of the summary, loaded or downloaded; null when neither works.
        /// </summary>
        public abstract Task<dravivioActivity> GetOrLoadActivity(dravivioActivityInfo info);

        /// <summary>
        /// Another rider's activity from the backend; a failure throws.
        /// </summary>
        public abstract Task<dravivioActivity> DownloadVirtualPartnerActivity(int activityId);

        /// <summary>
        /// Adds the saved activity to the list, or updates its summary there.
        /// </summary>
        internal abstract void AddOrUpdateInfo(dravivioActivity activity);

        protected void OnActivityAdded()
        {
            ActivityAdded?.Invoke(this, EventArgs.Empty);
        }

        protected void OnActivityRemoved()
        {
            ActivityRemoved?.Invoke(this, EventArgs.Empty);
        }
    }
}
