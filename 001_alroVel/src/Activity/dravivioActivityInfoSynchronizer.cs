/*
 * Synchronizes the local list of activity summaries with the server. Synchronize takes the list
 * registered as ObjectForSynchronization and starts a find operation held in opFind, whose
 * presence marks synchronization as running. On finish, downloaded summaries are merged into the
 * list. Server-origin entries that were not returned are removed and reported through
 * ActivitiesRemoved. The list is then saved without triggering another synchronization.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using alroVel.Synchronization;
using alroVel.Api;

namespace alroVel.Activity
{
    public class dravivioActivityInfoSynchronizer : dravivioSynchronizer
    {
        #region Variables
        dravivioApiOperationFindActivity opFind;
        dravivioSynchronizableCollection<dravivioActivityInfo> infoList;
        #endregion

        #region Events
        public event EventHandler<List<dravivioActivityInfo>> ActivitiesRemoved
        {
            add { _ActivitiesRemoved += value; }
            remove { _ActivitiesRemoved -= value; }
        }
        /// <summary>
        /// Subscribers are kept in a dravivioWeakEvent wrapper rather than in a plain delegate
        /// field.
        /// </summary>
        dravivioWeakEvent<EventHandler<List<dravivioActivityInfo>>> _ActivitiesRemoved;
        #endregion

        #region Destructor & operations
        protected override void DeallocOperations()
        {
            if (opFind != null)
            {
                opFind.onFinish -= opFind_onFinish;
                opFind = null;
            }
        }
        #endregion

        public override bool SynchronizationRunning
        {
            get { return opFind != null; }
        }

        void opFind_onFinish(dravivioApiOperation op)
        {
            if (!op.Success)
            {
                SynchronizationFail();
                return;
            }

            // clone list
            List<dravivioActivityInfo> myLocalActivities = new List<dravivioActivityInfo>(infoList);

            dravivioActivityInfo[] downloadedList = opFind.Result;
            foreach (dravivioActivityInfo downloadedInfo in downloadedList)
            {
                // A local entry matches on an equal id, or, if it was created locally, on a start
                // time within two seconds. Matched entries leave the working copy, so no local
                // entry is updated twice, and the entries left over are those the server did not
                // return.
                dravivioActivityInfo localInfo = myLocalActivities.FirstOrDefault(i => i.Id == downloadedInfo.Id || (i.CreatedLocally && i.IsAboutSame(downloadedInfo)));

                if (localInfo == null)
                    infoList.Add(downloadedInfo);
                else 
                {
                    // update values
                    localInfo.Update(downloadedInfo);
                    myLocalActivities.Remove(localInfo);
                }
            }

            // remove old data
            List<dravivioActivityInfo> removedActivities = myLocalActivities.Where(i => !i.CreatedLocally).ToList();

            // Only leftovers with a non-negative id are removed, and locally created ones stay.
            // For example, with local 5, 7, -1 and server 5 plus 9 starting a second after -1: 5
            // and -1 are updated, and 7 is removed and reported.
            infoList.RemoveAll(i => removedActivities.Contains(i));

            if (removedActivities.Count > 0)
                CallEvent(_ActivitiesRemoved, this, removedActivities);

            // save without next synchronization (this allow automatic synchronization of activities files)
            infoList.SaveWithoutSynchronization();

            SynchronizationSucceed();
        }


        public override bool Synchronize()
        {
            infoList = ObjectForSynchronization as dravivioSynchronizableCollection<dravivioActivityInfo>;

            if (!base.Synchronize())
                return false;

            opFind = new dravivioApiOperationFindActivity(infoList.ListOwner);
            opFind.onFinish += opFind_onFinish;
            opFind.Start();

            return true;
        }
    }
}
