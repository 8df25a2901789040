using System;
using System.Collections.Generic;
using System.Linq;
using alroVel.Device.Trainer;

namespace alroVel.Device
{
    /// <summary>
    /// Base of the managers of one kind of connection: they discover devices, create and destroy
    /// them, and publish them in Devices.
    /// </summary>
    public abstract class dravivioDeviceManager : dravivioEventRaiser, IDisposable
    {
        public delegate void dravivioDeviceManagerAction(dravivioDeviceManager manager);

        protected dravivioWeakEvent<dravivioDevice.dravivioDeviceAction> _DeviceAdded;
        protected dravivioWeakEvent<dravivioDeviceManagerAction> _DeviceDiscoverFinished;

        /// <summary>
        /// The created devices; Devices mirrors it.
        /// </summary>
        protected dravivioCollectionNotificator<dravivioDevice> internalDeviceList = new dravivioCollectionNotificator<dravivioDevice>();

        /// <summary>
        /// The trainer type the running scan looks for; null while looking for sensors only.
        /// </summary>
        protected dravivioTrainerType discoverTrainerType;

        private readonly List<dravivioDeviceInfo> discovered = new List<dravivioDeviceInfo>();

        protected dravivioDeviceManager()
        {
            Devices = new dravivioDeviceCollection(this, internalDeviceList);
            Initialized = true;
        }

        public event dravivioDeviceManagerAction DeviceDiscoverFinished
        {
            add { _DeviceDiscoverFinished += value; }
            remove { _DeviceDiscoverFinished -= value; }
        }

        /// <summary>
        /// The created devices, read-only for others once the manager is initialized.
        /// </summary>
        public dravivioDeviceCollection Devices { get; private set; }

        /// <summary>
        /// Environment handed to each device the manager creates.
        /// </summary>
        public object Settings { get; set; }

        public bool Initialized { get; protected set; }

        public virtual bool ScanInProgress
        {
            get { return false; }
        }

        /// <summary>
        /// The devices the last scan found and that are not created yet.
        /// </summary>
        public dravivioDeviceInfo[] DiscoveredDevices
        {
            get { lock (discovered) return discovered.ToArray(); }
        }

        public abstract dravivioDevice CreateDevice(dravivioDeviceInfo info);

        public abstract bool DestroyDevice(dravivioDevice dev);

        /// <summary>
        /// Starts a scan for the trainer type (null: sensors only).
        /// </summary>
        public virtual bool ScanForNewDevices(dravivioTrainerType trainerType)
        {
            discoverTrainerType = trainerType;
            lock (discovered)
                discovered.Clear();
            return true;
        }

        public bool IsDeviceCreated(dravivioDeviceInfo info)
        {
            lock (internalDeviceList)
                return internalDeviceList.Any(d => d.DeviceInfo.DeviceID == info.DeviceID);
        }

        /// <summary>
        /// Records a device the scan found, as the given trainer (null: as a sensor).
        /// </summary>
        protected void AddDiscoveredItem(dravivioDeviceInfo info, dravivioTrainerType trainerType)
        {
            info.RepresentedTrainerInfo = trainerType;
            lock (discovered)
                discovered.Add(info);
        }

        public virtual void Dispose()
        {
        }
    }
}
