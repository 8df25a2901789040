/*
 * Binds the device to a dravivioDeviceBLEKineticInRide controller with the base callbacks, and
 * uses a fixed name when no represented trainer info is set.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
	public class dravivioDeviceBlueGigaKineticInRide : dravivioDeviceBlueGiga
	{
		public dravivioDeviceBlueGigaKineticInRide () : base ()
		{
		}

		public dravivioDeviceBlueGigaKineticInRide (dravivioDeviceInfoBlueGiga bleInfo) : base (bleInfo)
		{
		}

		protected override void SetupController ()
		{
			_controller = new dravivioDeviceBLEKineticInRide (WriteData, FinishCommandWithResult, this, RecordValue);
		}

		public override string ToString ()
		{
			if (devInfo.RepresentedTrainerInfo == null)
			{
				return "BLE Kinetic InRide";
			}
			return base.ToString ();
		}
	}
}
