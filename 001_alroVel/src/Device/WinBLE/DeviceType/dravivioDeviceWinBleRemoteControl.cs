/*
 * Windows BLE device for a remote control. SetupController creates a
 * dravivioDeviceBLERemoteControl controller and subscribes to its action event, and the handler
 * re-raises each action on this device's onRemoteControlAction with this device as the sender.
 * ConnectionStatus is overridden so the device counts as connected only once a service controller
 * is both inited and notifying.
 */
using alroVel.Device.BLE;
using System.Linq;

namespace alroVel.Device.WinBLE.DeviceType
{
    public class dravivioDeviceWinBleRemoteControl:dravivioDeviceWinBle, dravivioIDeviceRemoteControl
    {
          protected dravivioWeakEvent<RemoteControlAction> _onRemoteControlAction;
        public event RemoteControlAction onRemoteControlAction
        {
            add
            {
                _onRemoteControlAction += value;
            }
            remove
            {
                _onRemoteControlAction -= value;
            }
        }

        public override dravivioDeviceConnectionStatus ConnectionStatus
        {
            get
            {
                // remote control is defiend as connected only if if the NOTIFY is on
                dravivioDeviceWinBLEServiceController[] inited = serviceControlers.Values.ToArray().Where(obj => obj.IsInited == true).ToArray();

                // Only the first element of the inited array is examined. If none is inited the
                // status is Disconnected; if it is inited but not notifying, Connecting; if it is
                // notifying, Connected.
                if (inited.Length == 0)
                    return dravivioDeviceConnectionStatus.Disconnected;
                if (inited[0].IsServiceNotifying == false)
                    return dravivioDeviceConnectionStatus.Connecting;
                return dravivioDeviceConnectionStatus.Connected;
            }
        }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLERemoteControl(WriteData,
                FinishCommandWithResult,
                this, RecordValue);
            ((dravivioDeviceBLERemoteControl)_controller).onRemoteControlAction += dravivioDeviceWinBleRemoteControl_onRemoteControlAction;

        }

        private void dravivioDeviceWinBleRemoteControl_onRemoteControlAction(dravivioIDeviceRemoteControl remControl, RemoteControlActionType action)
        {
            CallEvent(_onRemoteControlAction, this, action);
        }


        public dravivioDeviceWinBleRemoteControl()
        {
        }
        public dravivioDeviceWinBleRemoteControl(dravivioDeviceWinBleInfo info)
            : base(info)
        { }


        /// <summary>
        /// Always returns the fixed label, whether or not represented trainer info is present.
        /// </summary>
        public override string ToString()
        {
            return "BLE RemoteControl"; 
        }
    }
}
