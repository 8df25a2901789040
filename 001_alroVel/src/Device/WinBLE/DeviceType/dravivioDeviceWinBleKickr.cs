/*
 * Windows BLE device whose SetupController builds a dravivioDeviceBleKickr controller from the
 * write, command-finish and value-recording callbacks. ToString uses the base name when devInfo
 * has represented trainer info and a fixed label otherwise.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.WinBLE.DeviceType
{
    public class dravivioDeviceWinBleKickr : dravivioDeviceWinBle
    {
        public dravivioDeviceWinBleKickr()
        {

        }
        public dravivioDeviceWinBleKickr(dravivioDeviceWinBleInfo info)
            : base(info)
        { }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBleKickr(WriteData,
                FinishCommandWithResult,
                this, RecordValue);
        }


        public override string ToString()
        {
            if (devInfo.RepresentedTrainerInfo != null)
                return base.ToString();
            else
                return "BLE Wahoo KICKR";
        }
    }
}
