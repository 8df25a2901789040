using System;
using System.Linq;
using System.Threading.Tasks;
using alroVel.Api;
using alroVel.Synchronization;

namespace alroVel.OnlineRace
{
    /// <summary>
    /// The backend's races for the signed-in user: the list, kept in step on demand (a race that
    /// stays is the same object, updated), registration, the riders' progress and the server's
    /// clock.
    /// </summary>
    public class dravivioOnlineRaceManager : dravivioISynchronizable
    {
        private readonly dravivioApplicationBackend backend;
        private dravivioOnlineRace[] onlineRaces = new dravivioOnlineRace[0];

        public dravivioOnlineRaceManager(dravivioApplicationBackend backend)
        {
            this.backend = backend;
        }

        public event TypedEventHandler<dravivioISynchronizable, bool> SynchronizationFinished;

        /// <summary>
        /// The races of the last synchronization.
        /// </summary>
        public dravivioOnlineRace[] OnlineRaces
        {
            get { return onlineRaces; }
        }

        /// <summary>
        /// Takes the race list from the backend now; SynchronizationFinished tells the end. A
        /// failure leaves the list as it was.
        /// </summary>
        public async Task ForceSynchronize()
        {
            dravivioApiOperationFindOnlineRace op = new dravivioApiOperationFindOnlineRace(backend.LoggedUser);
            await op.Start();
            if (op.Success)
                onlineRaces = op.Result.Select(Merge).ToArray();
            SynchronizationFinished?.Invoke(this, op.Success);
        }

        /// <summary>
        /// Throws alroVelException when the backend refuses.
        /// </summary>
        public Task RegisterToRace(int raceId)
        {
            return ChangeRegistration(raceId, true);
        }

        /// <summary>
        /// Throws alroVelException when the backend refuses.
        /// </summary>
        public Task UnregisterFromRace(int raceId)
        {
            return ChangeRegistration(raceId, false);
        }

        /// <summary>
        /// The race as the backend has it now; a listed race is updated and returned. Null when
        /// the backend can't say.
        /// </summary>
        public async Task<dravivioOnlineRace> GetFreshRace(int raceId)
        {
            dravivioApiOperationGetOnlineRace op = new dravivioApiOperationGetOnlineRace(backend.LoggedUser, raceId);
            await op.Start();
            return op.Success ? Merge(op.Result) : null;
        }

        /// <summary>
        /// The server's clock less this computer's: DateTime.Now plus it is the server's time, in
        /// local time. Throws alroVelException when the backend can't say.
        /// </summary>
        public async Task<TimeSpan> GetServerTimeDiff()
        {
            dravivioApiOperationGetServerTime op = new dravivioApiOperationGetServerTime(backend.LoggedUser);
            await op.Start();
            op.ThrowExceptionIfError();
            // The server's time is UTC.
            return op.Result - DateTime.UtcNow;
        }

        /// <summary>
        /// Sends the signed-in user's progress in the race; the rider as the backend keeps it, null
        /// when it refuses or can't be reached.
        /// </summary>
        public async Task<dravivioOnlineRider> SendRiderProgress(int raceId, double distance, double rideTime, bool finished)
        {
            dravivioApiOperationOnlineRaceProgress op = new dravivioApiOperationOnlineRaceProgress(backend.LoggedUser, raceId, distance, rideTime, finished);
            await op.Start();
            return op.Result;
        }

        private async Task ChangeRegistration(int raceId, bool register)
        {
            dravivioApiOperationOnlineRaceRegistration op = new dravivioApiOperationOnlineRaceRegistration(backend.LoggedUser, raceId, register);
            await op.Start();
            op.ThrowExceptionIfError();
        }

        /// <summary>
        /// The listed race with the fresh one's id, updated from it; else the fresh one.
        /// </summary>
        private dravivioOnlineRace Merge(dravivioOnlineRace fresh)
        {
            dravivioOnlineRace known = onlineRaces.FirstOrDefault(r => r.Id == fresh.Id);
            if (known == null)
                return fresh;
            dravivioUpdateHelper.UpdateFromObject(known, fresh);
            return known;
        }
    }
}
