/*
 * Specialises the base device so that SetupController builds a dravivioDeviceBLEJetBlack
 * controller fed by WriteData, FinishCommandWithResult and RecordValue. The class is internal and
 * has only the info-taking constructor.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
    class dravivioDeviceBlueGigaJetBlack:dravivioDeviceBlueGiga
    {
        public dravivioDeviceBlueGigaJetBlack(dravivioDeviceInfoBlueGiga bleInfo)
            :base(bleInfo)
        { }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLEJetBlack(WriteData,
                FinishCommandWithResult, this, RecordValue);
        }
    }
}
