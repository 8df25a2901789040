using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using alroVel.Route;

namespace alroVel.OnlineRace
{
    /// <summary>
    /// A race on a route at a set time, as the backend keeps it, with its registered riders. A
    /// fresh copy from the backend is taken over property by property, each raising PropertyChanged.
    /// </summary>
    public class dravivioOnlineRace : INotifyPropertyChanged
    {
        private int id;
        private string name;
        private DateTime startTime;
        private dravivioOnlineRaceStatus status;
        private bool registrationClosed;
        private string password;
        private dravivioOnlineRaceDeviceFilter deviceFilter;
        private dravivioRouteOverview route;
        private int routeId;
        private List<dravivioOnlineRider> riders = new List<dravivioOnlineRider>();
        private string ownerUserName;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get { return id; } set { Set(ref id, value); } }

        public string Name { get { return name; } set { Set(ref name, value); } }

        /// <summary>
        /// The start on the server's clock, in local time.
        /// </summary>
        public DateTime StartTime { get { return startTime; } set { Set(ref startTime, value); } }

        public dravivioOnlineRaceStatus Status { get { return status; } set { Set(ref status, value); } }

        public bool RegistrationClosed { get { return registrationClosed; } set { Set(ref registrationClosed, value); } }

        /// <summary>
        /// The server's hash of the race's password; empty when the race has none.
        /// </summary>
        public string Password { get { return password; } set { Set(ref password, value); } }

        public dravivioOnlineRaceDeviceFilter DeviceFilter { get { return deviceFilter; } set { Set(ref deviceFilter, value); } }

        public dravivioRouteOverview Route { get { return route; } set { Set(ref route, value); } }

        public int RouteId { get { return routeId; } set { Set(ref routeId, value); } }

        public List<dravivioOnlineRider> Riders { get { return riders; } set { Set(ref riders, value); } }

        /// <summary>
        /// The user who created the race.
        /// </summary>
        public string OwnerUserName { get { return ownerUserName; } set { Set(ref ownerUserName, value); } }

        public bool IsFinished()
        {
            return Status >= dravivioOnlineRaceStatus.Finished;
        }

        public bool IsEnteringOrRunning()
        {
            return Status == dravivioOnlineRaceStatus.Entering || Status == dravivioOnlineRaceStatus.Running;
        }

        /// <summary>
        /// The registered rider with that user id; null when the user isn't registered.
        /// </summary>
        public dravivioOnlineRider GetRiderById(int userId)
        {
            return Riders.FirstOrDefault(r => r.UserId == userId);
        }

        public bool IsRiderRegistered(int userId)
        {
            return GetRiderById(userId) != null;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
