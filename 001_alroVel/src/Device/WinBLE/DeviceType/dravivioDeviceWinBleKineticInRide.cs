/*
 * Windows BLE device whose SetupController creates a dravivioDeviceBLEKineticInRide controller and
 * hands it WriteData, FinishCommandWithResult, this device and RecordValue. ToString uses the base
 * name when devInfo carries represented trainer info and falls back to a fixed label when it does
 * not.
 */
using alroVel.Device.BLE;
using alroVel.Device.BlueGiga;

namespace alroVel.Device.WinBLE.DeviceType
{
    public class dravivioDeviceWinBleKineticInRide : dravivioDeviceWinBle
    {
        public dravivioDeviceWinBleKineticInRide()
        {

        }
        public dravivioDeviceWinBleKineticInRide(dravivioDeviceWinBleInfo info)
            : base(info)
        { }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLEKineticInRide(WriteData,
                FinishCommandWithResult,
                this,
                RecordValue);
        }

        public override string ToString()
        {
            if (devInfo.RepresentedTrainerInfo != null)
                return base.ToString();
            else
                return "BLE Kinetic InRide";
        }
    }
}
