/*
 * Windows BLE device whose SetupController builds a dravivioDeviceBLEElite controller. It passes
 * devInfo's represented trainer info first, then the write, command-finish and value-recording
 * callbacks.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.WinBLE.DeviceType
{
    public class dravivioDeviceWinBleElite : dravivioDeviceWinBle
    {
        public dravivioDeviceWinBleElite()
        { }
        public dravivioDeviceWinBleElite(dravivioDeviceWinBleInfo info)
            : base(info)
        { }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLEElite(devInfo.RepresentedTrainerInfo, WriteData,
                FinishCommandWithResult,
                this,
                RecordValue);
        }
    }
}
