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
    /// The devices of one user: the trainer and the sensors. The trainer is the program's
    /// simulator until the Windows BLE manager finds one of the selected type; that manager looks
    /// for the sensors and for the selected trainer, and creates what it finds.
    /// </summary>
    public class dravivioDeviceMainManager : IDisposable
    {
        /// <summary>
        /// Catalog type of the simulated trainer (Mock in the older trainer list).
        /// </summary>
        public static readonly dravivioTrainerType MockTrainerType = new dravivioTrainerType() { Id = -1, Name = "Simulator" };

        private readonly dravivioDeviceMock mock;
        private dravivioTrainerType selectedTrainerType;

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
        /// Makes a trainer of that type the trainer: one created already, else the simulator until
        /// the scan finds one. Null selects the simulator.
        /// </summary>
        public void SelectTrainer(dravivioTrainerType trainerType)
        {
            selectedTrainerType = trainerType;
            dravivioDevice device = WinBleManager.Devices.FirstOrDefault(d => trainerType != null && d.DeviceInfo.RepresentedTrainerInfo == trainerType);
            Trainer = device == null ? new dravivioDeviceTrainer(MockTrainerType, mock) : new dravivioDeviceTrainer(trainerType, device);
            if (device == null && trainerType != null)
                ScanFor(trainerType);
        }

        /// <summary>
        /// Starts the scan, or tries again a second later while another scan runs.
        /// </summary>
        private void ScanFor(dravivioTrainerType trainerType)
        {
            if (!WinBleManager.ScanForNewDevices(trainerType) && WinBleManager.ScanInProgress && selectedTrainerType == trainerType)
                Task.Delay(1000).ContinueWith(t => ScanFor(trainerType));
        }

        private void WinBleManager_DeviceDiscoverFinished(dravivioDeviceManager manager)
        {
            foreach (dravivioDeviceInfo info in manager.DiscoveredDevices)
            {
                dravivioDevice device = manager.CreateDevice(info);
                if (device != null && info.IsTrainer && info.RepresentedTrainerInfo == selectedTrainerType)
                    Trainer = new dravivioDeviceTrainer(selectedTrainerType, device);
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
