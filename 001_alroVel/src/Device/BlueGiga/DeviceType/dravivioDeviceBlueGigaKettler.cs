/*
 * Wraps a BLE controller that also reports remote-control actions, and re-exposes those actions as
 * this device's own onRemoteControlAction event. SetupController builds the controller from the
 * represented trainer info plus the write, command-finish and value-recording callbacks. It then
 * casts _controller, which is held by its base type, to subscribe to the action event.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
    public class dravivioDeviceBlueGigaKettler : dravivioDeviceBlueGiga, dravivioIDeviceRemoteControl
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

        public dravivioDeviceBlueGigaKettler()
        {
        }
        public dravivioDeviceBlueGigaKettler(dravivioDeviceInfoBlueGiga bleInfo)
            : base(bleInfo)
        { }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLEKettler(DeviceInfo.RepresentedTrainerInfo, WriteData, 
                FinishCommandWithResult, this, RecordValue);
            ((dravivioDeviceBLEKettler)_controller).onRemoteControlAction += dravivioDeviceBlueGigaKettler_onRemoteControlAction;

        }


        private void dravivioDeviceBlueGigaKettler_onRemoteControlAction(dravivioIDeviceRemoteControl remControl, RemoteControlActionType action)
        {
            // Forwards each action with this device as the sender, so subscribers see the device
            // rather than the controller.
            CallEvent(_onRemoteControlAction, this, action);
        }
    }
}
