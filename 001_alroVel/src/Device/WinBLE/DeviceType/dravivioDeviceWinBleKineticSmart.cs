/*
 * Internal Windows BLE device whose SetupController creates a dravivioDeviceBLEKineticSmart
 * controller wired to the write, command-finish and value-recording callbacks. ToString returns
 * the base name when represented trainer info exists and otherwise returns a fixed label.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.WinBLE.DeviceType
{
    class dravivioDeviceWinBleKineticSmart:dravivioDeviceWinBle
    {
        public dravivioDeviceWinBleKineticSmart()
        { }
        public dravivioDeviceWinBleKineticSmart(dravivioDeviceWinBleInfo info)
            : base(info)
        { }



        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLEKineticSmart(WriteData,
                FinishCommandWithResult,
                this,
                RecordValue);
        }

        public override string ToString()
        {
            if (devInfo.RepresentedTrainerInfo != null)
                return base.ToString();
            else
                return "BLE Kinetic Smart";
        }
    }
}
