/*
 * Windows BLE device whose controller reports remote-control actions as well as measurements; this
 * class re-exposes those actions through its own onRemoteControlAction event. SetupController
 * builds a dravivioDeviceBLEKettler from devInfo's represented trainer info and the write,
 * command-finish and value-recording callbacks. It then subscribes to the controller's action
 * event, and the cast is needed because _controller is held by its base type.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.WinBLE.DeviceType
{
    public class dravivioDeviceWinBleKettler : dravivioDeviceWinBle, dravivioIDeviceRemoteControl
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

        public dravivioDeviceWinBleKettler()
        {
        }
        public dravivioDeviceWinBleKettler(dravivioDeviceWinBleInfo info)
            : base(info)
        { }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLEKettler(devInfo.RepresentedTrainerInfo, 
                WriteData, FinishCommandWithResult, this, RecordValue);
            ((dravivioDeviceBLEKettler)_controller).onRemoteControlAction += dravivioDeviceBlueGigaKettler_onRemoteControlAction;

        }
        /// <summary>
        /// Forwards each action with this device as the sender, so subscribers never see the
        /// controller itself.
        /// </summary>
        private void dravivioDeviceBlueGigaKettler_onRemoteControlAction(dravivioIDeviceRemoteControl remControl, RemoteControlActionType action)
        {
            CallEvent(_onRemoteControlAction, this, action);
        }
    }
}
