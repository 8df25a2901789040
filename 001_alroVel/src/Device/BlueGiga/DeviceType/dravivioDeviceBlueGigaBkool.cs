/*
 * Specialises the base device so that SetupController creates a dravivioDeviceBLEBkool controller.
 * It wires in WriteData for outgoing bytes, FinishCommandWithResult for command completion and
 * RecordValue for measured values.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
    public class dravivioDeviceBlueGigaBkool:dravivioDeviceBlueGiga
    {
        public dravivioDeviceBlueGigaBkool()
        {
        }
        public dravivioDeviceBlueGigaBkool(dravivioDeviceInfoBlueGiga bleInfo)
            : base(bleInfo)
        { }
        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLEBkool(WriteData,
                FinishCommandWithResult,
                this, RecordValue);

        }
    }
}
