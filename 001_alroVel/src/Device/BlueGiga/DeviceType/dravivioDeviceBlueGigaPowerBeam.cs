/*
 * Binds the device to a dravivioDeviceBLEPowerBeam controller with the base callbacks, and uses a
 * fixed name without represented trainer info.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
	public class dravivioDeviceBlueGigaPowerBeam : dravivioDeviceBlueGiga
	{
		public dravivioDeviceBlueGigaPowerBeam() : base()
		{
		}

		public dravivioDeviceBlueGigaPowerBeam(dravivioDeviceInfoBlueGiga bleInfo) : base(bleInfo)
		{
		}

		protected override void SetupController()
		{
			_controller = new dravivioDeviceBLEPowerBeam(WriteData, FinishCommandWithResult, this, RecordValue);
		}

		public override string ToString()
		{
			if (devInfo.RepresentedTrainerInfo == null)
			{
				return "BLE CycleOps PowerBeam";
			}
			return base.ToString();
		}
	}
}
