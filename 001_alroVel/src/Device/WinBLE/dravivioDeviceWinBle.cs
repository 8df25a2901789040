using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using alroVel.Device.BLE;

namespace alroVel.Device.WinBLE
{
    /// <summary>
    /// A device paired in Windows and reached through its GATT services. A plain one reads the
    /// standard measurements; the device types plug in their trainer's driver.
    /// </summary>
    public class dravivioDeviceWinBle : dravivioDevice, dravivioIBleDevice
    {
        protected dravivioDeviceBLEController _controller;
        protected dravivioDeviceWinBleInfo devInfo;
        /// <summary>
        /// Opened services by service UUID.
        /// </summary>
        protected IDictionary<Guid, dravivioDeviceWinBLEServiceController> serviceControlers = new Dictionary<Guid, dravivioDeviceWinBLEServiceController>();
        private dravivioWeakEvent<CharacteristicDataEvent> _OnBleDataReceived;

        public dravivioDeviceWinBle()
        {
        }

        public dravivioDeviceWinBle(dravivioDeviceWinBleInfo info)
        {
            DeviceInfo = devInfo = info;
            SetupController();
            supportedCommands = _controller.GetSupportedCommands();
        }

        public event CharacteristicDataEvent OnBleDataReceived
        {
            add { _OnBleDataReceived += value; }
            remove { _OnBleDataReceived -= value; }
        }

        protected virtual void SetupController()
        {
            _controller = new dravivioDeviceBLEController(WriteData, FinishCommandWithResult, this, RecordValue);
        }

        /// <summary>
        /// Opens the services not open yet; called again and again by the manager's loop.
        /// </summary>
        public void Connect()
        {
            lock (serviceControlers)
            {
                foreach (dravivioDeviceWinBLEService service in devInfo.SupportedServices)
                {
                    Guid guid = Guid.Parse(service.ServiceGUID);
                    dravivioDeviceWinBLEServiceController controller;
                    if (!serviceControlers.TryGetValue(guid, out controller))
                        serviceControlers[guid] = controller = new dravivioDeviceWinBLEServiceController(service.DeviceServicePath, DataReceived);
                    if (!controller.IsInited)
                        controller.Init();
                }
                int inited = serviceControlers.Values.Count(c => c.IsInited);
                SetConnectionStatus(inited == 0 ? dravivioDeviceConnectionStatus.Disconnected
                    : (inited < serviceControlers.Count ? dravivioDeviceConnectionStatus.Connecting : dravivioDeviceConnectionStatus.Connected));
            }
        }

        public void Disconnect()
        {
            lock (serviceControlers)
            {
                foreach (dravivioDeviceWinBLEServiceController controller in serviceControlers.Values)
                    controller.Dispose();
                serviceControlers.Clear();
            }
            _controller.DeviceDisconnected();
            SetConnectionStatus(dravivioDeviceConnectionStatus.Disconnected);
        }

        public override bool StartCommand(dravivioDeviceCommand cmd)
        {
            if (_controller.StartCommand(cmd))
                return true;
            return base.StartCommand(cmd);
        }

        /// <summary>
        /// Writes to a characteristic of the service; with waitForResult the device must answer
        /// the write, and completeIfNoResult counts a write left unanswered as done.
        /// </summary>
        protected bool WriteData(Guid service, Guid characteristic, byte[] data, bool waitForResult, bool completeIfNoResult)
        {
            dravivioDeviceWinBLEServiceController controller;
            lock (serviceControlers)
                serviceControlers.TryGetValue(service, out controller);
            if (controller == null || !controller.IsInited)
                return false;
            return controller.Write(characteristic, data, waitForResult) || (waitForResult && completeIfNoResult);
        }

        private void DataReceived(Guid characteristic, byte[] data)
        {
            CallEvent(_OnBleDataReceived, this, characteristic, data);
            _controller.ReceiveData(characteristic, data);
        }

        private dravivioDeviceWinBLEServiceController ControllerOf(Guid characteristic)
        {
            lock (serviceControlers)
                return serviceControlers.Values.FirstOrDefault(c => c.SupportCharacteristic(characteristic));
        }

        /// <summary>
        /// Reads in the background; the value arrives like a notification.
        /// </summary>
        public void ReadCharacteristicData(Guid characteristic)
        {
            dravivioDeviceWinBLEServiceController controller = ControllerOf(characteristic);
            if (controller == null)
                return;
            Task.Run(() =>
            {
                byte[] data = controller.Read(characteristic);
                if (data != null)
                    DataReceived(characteristic, data);
            });
        }

        public bool WriteCharacteristicData(Guid characteristic, byte[] data, bool withResponse = false, bool wait = true)
        {
            dravivioDeviceWinBLEServiceController controller = ControllerOf(characteristic);
            return controller != null && controller.Write(characteristic, data, withResponse);
        }

        public bool SupportCharacteristic(Guid characteristic)
        {
            return ControllerOf(characteristic) != null;
        }

        public bool SupportService(Guid service)
        {
            return devInfo.Services.Contains(service);
        }
    }
}
