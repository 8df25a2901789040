/*
 * Binds the device to a dravivioDeviceBLEKineticSmart controller with the base callbacks, and uses
 * a fixed name without represented trainer info.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
	public class dravivioDeviceBlueGigaKineticSmart : dravivioDeviceBlueGiga
	{
		public dravivioDeviceBlueGigaKineticSmart() : base()
		{
		}

		public dravivioDeviceBlueGigaKineticSmart(dravivioDeviceInfoBlueGiga bleInfo) : base(bleInfo)
		{
		}

		protected override void SetupController()
		{
			_controller = new dravivioDeviceBLEKineticSmart(WriteData, FinishCommandWithResult, this, RecordValue);
		}

		public override string ToString()
		{
			if (devInfo.RepresentedTrainerInfo == null)
			{
				return "BLE Kinetic Smart";
			}
			return base.ToString();
		}
	}
}
