/*
 * Keeps each activity as a JSON file with a random name in the Activities subfolder of the user's
 * data folder, and the list of their summaries in Activities.json, which the list's onSave event
 * writes. Every activity that is created, loaded, imported or downloaded passes through Adopt,
 * which sets its owner, its manager, a file name and, when its id is 0, a negative local id.
 * Saving an activity writes its file and then calls AddOrUpdateInfo, which adds or refreshes its
 * summary, writes the list without synchronization and raises ActivityAdded only for a new
 * summary. The synchronizer's events delete the detail files of removed summaries and raise
 * ActivityRemoved, or raise ActivityAdded after a successful run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using alroVel.Activity.Statistic;
using alroVel.Api;
using alroVel.IO;
using alroVel.Synchronization;
using alroVel.User;

namespace alroVel.Activity
{
    /// <summary>
    /// Keeps the user's activities in the user's data folder: one JSON file each in Activities/,
    /// and their list in Activities.json.
    /// </summary>
    public class dravivioActivityFileBasedManager : dravivioActivityManager
    {
        private readonly DirectoryInfo dir;
        private readonly dravivioActivityInfoList infos;
        /// <summary>
        /// The last id given to an activity that the backend doesn't have yet (negative).
        /// </summary>
        private int lastLocalId;

        public dravivioActivityFileBasedManager(dravivioUser user) : base(user)
        {
            dir = user.DataDir.CreateSubdirectory("Activities");
            string listFile = user.DataDir.CreateFileName("Activities.json");

            dravivioActivityInfoSynchronizer synchronizer = new dravivioActivityInfoSynchronizer();
            synchronizer.ActivitiesRemoved += Synchronizer_ActivitiesRemoved;
            synchronizer.SynchronizationFinished += Synchronizer_SynchronizationFinished;
            infos = new dravivioActivityInfoList(user, synchronizer);
            // When the loader returns null, the list starts empty.
            infos.AddRange(dravivioFileLoader<List<dravivioActivityInfo>>.LoadJsonFromFile(listFile) ?? new List<dravivioActivityInfo>());
            // The handler ignores its argument and always writes infos itself.
            infos.onSave += list => dravivioFileLoader<List<dravivioActivityInfo>>.SaveJsonToFile(listFile, infos);
            // Local ids continue below the lowest stored id: with ids 12, -3 and -7 this gives -7,
            // so the next Adopt hands out -8; an empty list gives 0 and a first id of -1.
            lastLocalId = Math.Min(0, infos.Select(i => i.Id).DefaultIfEmpty(0).Min());
        }

        public override dravivioActivityInfoList ActivityInfos
        {
            get { return infos; }
        }

        public override dravivioActivity CreateNewActivity()
        {
            dravivioActivity activity = new dravivioActivity()
            {
                UserId = User.Id,
                UserWeight = User.Weight,
                UserFtp = User.FTP,
                StartTime = DateTime.Now,
                Statistic = new dravivioActivityStatistic(User),
            };
            // The activity gets its local id and file name here, but it joins the list only on its
            // first Save.
            Adopt(activity);
            return activity;
        }

        public override void DeleteActivityLocal(dravivioActivity activity)
        {
            if (activity.FileName != null)
                File.Delete(activity.FileName);
            // The list is written and the event raised only when the summary was actually in the
            // list.
            if (infos.Remove(activity.Info))
            {
                infos.SaveWithoutSynchronization();
                OnActivityRemoved();
            }
        }

        public override async Task ImportActivity(dravivioActivity activity)
        {
            Adopt(activity);
            activity.State = dravivioActivityState.Import;
            // Saving in the Import state before the upload keeps the activity on disk, so
            // ImportAllTrainings can send it again if the upload fails.
            activity.Save();

            dravivioApiOperationUploadActivity op = new dravivioApiOperationUploadActivity(User, activity);
            await op.Start();
            // On failure the activity keeps its Import state and its negative id.
            if (!op.Success)
                return;
            // The backend's id replaces the local one, and this Save refreshes the summary through
            // AddOrUpdateInfo.
            activity.Id = op.Result;
            activity.State = dravivioActivityState.Finished;
            activity.Save();
        }

        public override Task ImportAllTrainings()
        {
            List<Task> imports = new List<Task>();
            // ToList copies the summaries first, because each import's first Save runs inside this
            // loop and can add to infos.
            foreach (dravivioActivityInfo info in infos.Where(i => i.CreatedLocally).ToList())
            {
                dravivioActivity activity = Load(info);
                if (activity != null && activity.State == dravivioActivityState.Import)
                    imports.Add(ImportActivity(activity));
            }
            // With nothing to import, WhenAll of the empty list completes at once.
            return Task.WhenAll(imports);
        }

        public override async Task<dravivioActivity> GetOrLoadActivity(dravivioActivityInfo info)
        {
            dravivioActivity activity = await Task.Run(() => Load(info));
            // A summary created here has no backend copy, so a missing file yields null without a
            // request.
            if (activity != null || info.CreatedLocally)
                return activity;

            dravivioApiOperationGetActivity op = new dravivioApiOperationGetActivity(User, info.Id);
            await op.Start();
            activity = op.Result;
            if (activity != null)
            {
                activity.Info = info;
                // The downloaded activity has no file name yet, so Adopt gives it one before the
                // Save stores it.
                Adopt(activity);
                activity.Save();
            }
            return activity;
        }

        public override async Task<dravivioActivity> DownloadVirtualPartnerActivity(int activityId)
        {
            dravivioApiOperationGetActivity op = new dravivioApiOperationGetActivity(User, activityId);
            await op.Start();
            // Unlike GetOrLoadActivity, a failure throws here, and the result is neither adopted
            // nor saved.
            op.ThrowExceptionIfError();
            return op.Result;
        }

        internal override void AddOrUpdateInfo(dravivioActivity activity)
        {
            // An activity whose Info is not in the list gets a new summary built from it.
            bool added = !infos.Contains(activity.Info);
            if (added)
                infos.Add(new dravivioActivityInfo(activity));
            else
                activity.SetAndUpdateInfo(activity.Info);
            infos.SaveWithoutSynchronization();
            if (added)
                OnActivityAdded();
        }

        /// <summary>
        /// The stored activity of the summary; null when it has none.
        /// </summary>
        private dravivioActivity Load(dravivioActivityInfo info)
        {
            // A null DetailFileName means the activity is not stored here.
            if (info.DetailFileName == null)
                return null;
            dravivioActivity activity = dravivioFileLoader<dravivioActivity>.LoadJsonFromFile(info.DetailFileName);
            if (activity != null)
            {
                activity.Info = info;
                activity.FileName = info.DetailFileName;
                Adopt(activity);
            }
            return activity;
        }

        /// <summary>
        /// Makes the activity this user's, with a file and, while the backend doesn't have it, a
        /// negative id.
        /// </summary>
        private void Adopt(dravivioActivity activity)
        {
            activity.Owner = User;
            activity.Manager = this;
            if (activity.Id == 0)
                activity.Id = --lastLocalId;
            if (activity.FileName == null)
                activity.FileName = dir.CreateFileName(Guid.NewGuid().ToString("N") + ".json");
        }

        private void Synchronizer_SynchronizationFinished(dravivioSynchronizer sender, bool success)
        {
            if (success)
                OnActivityAdded();
        }

        private void Synchronizer_ActivitiesRemoved(object sender, List<dravivioActivityInfo> removed)
        {
            // Summaries without a detail file are skipped, but ActivityRemoved is raised either
            // way.
            foreach (dravivioActivityInfo info in removed.Where(i => i.DetailFileName != null))
                File.Delete(info.DetailFileName);
            OnActivityRemoved();
        }
    }
}
