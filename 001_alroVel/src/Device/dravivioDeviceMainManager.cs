using System;
using System.Linq;
using alroVel.Device.Mock;
using alroVel.Device.Settings;
using alroVel.Device.Trainer;
using alroVel.Device.WinBLE;

namespace alroVel.Device
{
    /// <summary>
    /// The devices of one user: the trainer, which is the program's simulator, and the sensors
    /// that the Windows BLE manager finds and creates.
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

        private void WinBleManager_DeviceDiscoverFinished(dravivioDeviceManager manager)
        {
            foreach (dravivioDeviceInfo info in manager.DiscoveredDevices)
                manager.CreateDevice(info);
        }

        public void Dispose()
        {
            WinBleManager.DeviceDiscoverFinished -= WinBleManager_DeviceDiscoverFinished;
            WinBleManager.Dispose();
            mock.Dispose();
        }
    }
}
