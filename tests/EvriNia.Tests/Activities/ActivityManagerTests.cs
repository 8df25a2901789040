/*
 * Exercises the file-based activity manager with the backend. In the first test, a ride is saved
 * locally, read back by a second manager, imported, found on the backend, downloaded again once
 * its file is gone, and deleted. The second test checks that a sync of the info list reconciles
 * local and server entries. SignIn and Ride are helpers shared with the AR and screen tests, which
 * rely on Ride's figures.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.Api;
using alroVel.User;
using Xunit;

namespace EvriNia.Tests.Activities
{
    [Collection("Backend")]
    public class ActivityManagerTests
    {
        internal static async Task<dravivioUser> SignIn(string userName)
        {
            // Logs in through the backend API; the operation's Result is the signed-in user.
            dravivioApiOperationLogin login = new dravivioApiOperationLogin(userName, "secret");
            await login.Start();
            return login.Result;
        }

        /// <summary>
        /// 10 minutes at the power with a 10 s sprint at twice it each minute, at 8 m/s.
        /// </summary>
        internal static dravivioActivity Ride(dravivioActivityManager manager, DateTime start, float watts)
        {
            dravivioActivity ride = manager.CreateNewActivity();
            ride.StartTime = start;
            ride.ActivityName = watts + " W";
            // In each minute, seconds 0–9 are at 2 × watts and seconds 10–59 at watts, so the
            // average is 7/6 of watts (200 W gives about 233 W) and the maximum is 2 × watts; 8
            // m/s for 600 s covers 4.8 km.
            ride.Timeseries.Add(ActivityStatisticTests.Series(dravivioAttribute.Power, Enumerable.Range(0, 600).Select(i => i % 60 < 10 ? 2 * watts : watts)));
            ride.Timeseries.Add(ActivityStatisticTests.Series(dravivioAttribute.Speed, Enumerable.Repeat(8f, 600)));
            // The ride is returned with its duration and statistic already computed.
            ride.ComputeDurationPrecise();
            ride.Statistic.Refresh(ride, true);
            return ride;
        }

        [Fact]
        public async Task Activity_IsSavedLoadedBackUploadedAndFound()
        {
            dravivioUser user = await SignIn("rose");
            dravivioActivityManager manager = new dravivioActivityFileBasedManager(user);
            int added = 0;
            manager.ActivityAdded += (sender, e) => added++;
            dravivioActivity ride = Ride(manager, DateTime.Now, 240);
            // The activity statistic built here comes back after reloading as TrainerType −1 with
            // a single sensor that is the trainer.
            ride.ActivityStatistic = dravivioActivityFactory.CreateActivityStatistics(user, false);
            // Saving raises ActivityAdded exactly once and lists the ride as created locally,
            // before any import.
            ride.Save();
            Assert.Equal(1, added);
            Assert.True(Assert.Single(manager.ActivityInfos).CreatedLocally);

            // Another manager of the user reads the list and the file back.
            dravivioActivityManager reopened = new dravivioActivityFileBasedManager(user);
            // A new manager for the same user sees the saved info and loads the detail file back.
            dravivioActivity loaded = await reopened.GetOrLoadActivity(Assert.Single(reopened.ActivityInfos));
            Assert.Equal(ride.Statistic.NormalizedPower, loaded.Statistic.NormalizedPower);
            Assert.Equal(ride.GetTimeseries(dravivioAttribute.Power).Values, loaded.GetTimeseries(dravivioAttribute.Power).Values);
            Assert.Equal(-1, loaded.ActivityStatistic.TrainerType);
            Assert.True(loaded.ActivityStatistic.Sensors.Single().IsTrainer);

            // After import the ride is Finished and has a positive Id, and the info list carries
            // that same Id.
            await reopened.ImportActivity(loaded);
            Assert.Equal(dravivioActivityState.Finished, loaded.State);
            Assert.Equal(loaded.Id, reopened.ActivityInfos.Single().Id);
            Assert.True(loaded.Id > 0);

            // The backend finds it; without the file, its detail comes down again.
            dravivioApiOperationFindActivity find = new dravivioApiOperationFindActivity(user);
            await find.Start();
            dravivioActivityInfo found = Assert.Single(find.Result);
            Assert.Equal((loaded.Id, "240 W"), (found.Id, found.ActivityName));
            Assert.Equal(ride.Statistic.TSS, found.StatisticTSS, 3);
            // With the local file removed, GetOrLoadActivity fetches the detail from the backend
            // and writes the file again; the peaks come back rounded, which is why the compared
            // side is rounded.
            File.Delete(loaded.FileName);
            dravivioActivity downloaded = await reopened.GetOrLoadActivity(reopened.ActivityInfos.Single());
            Assert.Equal(ride.Statistic.TSS, downloaded.Statistic.TSS, 3);
            Assert.Equal(ride.Statistic.PowerPeaks.Select(p => Math.Round(p.PeakValue)), downloaded.Statistic.PowerPeaks.Select(p => p.PeakValue));
            Assert.Equal(ride.Statistic.PowerZonesStatistic.TimeInZones, downloaded.Statistic.PowerZonesStatistic.TimeInZones);
            Assert.Equal(ride.GetTimeseries(dravivioAttribute.Power).Values, downloaded.GetTimeseries(dravivioAttribute.Power).Values);
            Assert.True(File.Exists(downloaded.FileName));
            // An Id that the backend does not have throws dravivioApiNotFoundException.
            await Assert.ThrowsAsync<dravivioApiNotFoundException>(() => reopened.DownloadVirtualPartnerActivity(loaded.Id + 1000));

            // Local deletion removes both the info entry and the file.
            reopened.DeleteActivityLocal(downloaded);
            Assert.Empty(reopened.ActivityInfos);
            Assert.False(File.Exists(downloaded.FileName));
        }

        [Fact]
        public async Task InfoListSync_MergesByIdAndByStartTime_AndDropsWhatTheServerDeleted()
        {
            dravivioUser user = await SignIn("sam");
            dravivioActivityManager manager = new dravivioActivityFileBasedManager(user);
            DateTime start = new DateTime(2024, 5, 1, 10, 0, 0);
            dravivioActivity first = Ride(manager, start, 200);
            dravivioActivity second = Ride(manager, start.AddHours(2), 250);
            await manager.ImportActivity(first);
            await manager.ImportActivity(second);

            // The list is altered by hand so that it covers each sync case: an entry renamed but
            // matched by Id, one whose Id is lost and whose start time is shifted by 1.5 s, a
            // positive Id 999 the server does not know, and a local-only negative Id −8.
            dravivioActivityInfoList infos = manager.ActivityInfos;
            dravivioActivityInfo byId = infos.Single(i => i.Id == first.Id);
            byId.ActivityName = "renamed here";
            dravivioActivityInfo byTime = infos.Single(i => i.Id == second.Id);
            byTime.Id = -7;
            byTime.StartTime = byTime.StartTime.AddSeconds(1.5);
            infos.Add(new dravivioActivityInfo() { Id = 999, StartTime = start.AddDays(-1) });
            infos.Add(new dravivioActivityInfo() { Id = -8, StartTime = start.AddDays(1) });

            bool removed = false;
            TaskCompletionSource<bool> finished = new TaskCompletionSource<bool>();
            manager.ActivityRemoved += (sender, e) => removed = true;
            // Part of the sync runs after Synchronize returns; this handler completes the task on
            // the first ActivityAdded, and the test waits up to 10 s for it.
            manager.ActivityAdded += (sender, e) => finished.TrySetResult(true);
            Assert.True(infos.Synchronize());
            await finished.Task.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.True(removed);
            // Entry 999 is dropped, which raises ActivityRemoved; −8 is kept; and the shifted
            // entry is matched by its start time despite being 1.5 s off.
            Assert.Equal(new[] { -8, first.Id, second.Id }, infos.Select(i => i.Id).OrderBy(id => id));
            // The server's name replaces the local rename, and the entry matched by time takes the
            // server's Id and the detail file name.
            Assert.Equal("200 W", byId.ActivityName);
            Assert.Equal(second.Id, byTime.Id);
            Assert.Equal(second.FileName, byTime.DetailFileName);
            // A fresh manager reads three entries, so the synced list was stored.
            Assert.Equal(3, new dravivioActivityFileBasedManager(user).ActivityInfos.Count);
        }
    }
}
