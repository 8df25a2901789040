using System;
using System.Linq;
using System.Threading.Tasks;
using alroVel.Device.Mock;
using alroVel.Device.Settings;
using alroVel.Device.Trainer;
using alroVel.Device.WinBLE;

namespace alroVel.Device
{
    /// <summary>
    /// The devices of one user: the trainer and the sensors. Until a trainer type is selected the
    /// trainer is the program's simulator; the Windows BLE manager looks for the sensors and for
    /// the selected trainer, and creates what it finds.
    /// </summary>
    public class dravivioDeviceMainManager : IDisposable
    {
        /// <summary>
        /// Catalog type of the simulated trainer (Mock in the older trainer list).
        /// </summary>
        public static readonly dravivioTrainerType MockTrainerType = new dravivioTrainerType() { Id = -1, Name = "Simulator" };

        private readonly dravivioDeviceMock mock;

        public dravivioDeviceMainManager()
        {
            Environment = new dravivioDeviceUserDefinedEnvironment();
            mock = new dravivioDeviceMock(new dravivioDeviceMockInfo() { RepresentedTrainerInfo = MockTrainerType }) { Settings = Environment };
            Trainer = new dravivioDeviceTrainer(MockTrainerType, mock);
            WinBleManager = new dravivioDeviceWinBleManager() { Settings = Environment };
            WinBleManager.DeviceDiscoverFinished += WinBleManager_DeviceDiscoverFinished;
            WinBleManager.ScanForNewDevices(null);
        }

        /// <summary>
        /// Rider and bike, read by the trainers; the user keeps it up to date.
        /// </summary>
        public dravivioDeviceUserDefinedEnvironment Environment { get; private set; }

        public dravivioDeviceWinBleManager WinBleManager { get; private set; }

        public dravivioDeviceTrainer Trainer { get; private set; }

        /// <summary>
        /// The simulator while it is the trainer, then the created BLE devices.
        /// </summary>
        public dravivioDevice[] Devices
        {
            get { return (Trainer.IsMock ? new dravivioDevice[] { mock } : new dravivioDevice[0]).Concat(WinBleManager.Devices).ToArray(); }
        }

        /// <summary>
        /// Makes the trainer of that type the user's trainer and looks for it; null selects the
        /// simulator.
        /// </summary>
        public void SelectTrainer(dravivioTrainerType trainerType)
        {
            if (trainerType == null || trainerType.Id == MockTrainerType.Id)
            {
                Trainer = new dravivioDeviceTrainer(MockTrainerType, mock);
                return;
            }
            Trainer = new dravivioDeviceTrainer(trainerType, WinBleManager.Devices.FirstOrDefault(d => d.DeviceInfo.RepresentedTrainerInfo == trainerType));
            ScanFor(trainerType);
        }

        /// <summary>
        /// Starts the scan, or tries again a second later while another scan runs.
        /// </summary>
        private void ScanFor(dravivioTrainerType trainerType)
        {
            if (!WinBleManager.ScanForNewDevices(trainerType) && WinBleManager.ScanInProgress && Trainer.TrainerType == trainerType)
                Task.Delay(1000).ContinueWith(t => ScanFor(trainerType));
        }

        private void WinBleManager_DeviceDiscoverFinished(dravivioDeviceManager manager)
        {
            foreach (dravivioDeviceInfo info in manager.DiscoveredDevices)
            {
                dravivioDevice device = manager.CreateDevice(info);
                if (device != null && info.IsTrainer && info.RepresentedTrainerInfo == Trainer.TrainerType)
                    Trainer.ResistanceControllerDevice = device;
            }
        }

        public void Dispose()
        {
            WinBleManager.DeviceDiscoverFinished -= WinBleManager_DeviceDiscoverFinished;
            WinBleManager.Dispose();
            mock.Dispose();
        }
    }
}
