/*
 * Windows BLE device whose SetupController creates a dravivioDeviceBLEBkool controller and hands
 * it this device's WriteData, FinishCommandWithResult and RecordValue callbacks, so parsed data
 * flows back here.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.WinBLE.DeviceType
{
    public class dravivioDeviceWinBleBkool:dravivioDeviceWinBle
    {
        public dravivioDeviceWinBleBkool()
        {

        }
        public dravivioDeviceWinBleBkool(dravivioDeviceWinBleInfo info)
            : base(info)
        { }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLEBkool(WriteData, 
                FinishCommandWithResult, 
                this, 
                RecordValue);
        }
    }
}
