/*
 * Binds the device to a dravivioDeviceBleKickr controller, and names it with a fixed label when no
 * represented trainer info is set.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
	public class dravivioDeviceBlueGigaKickr : dravivioDeviceBlueGiga
	{

		public dravivioDeviceBlueGigaKickr() : base()
		{
		}

		public dravivioDeviceBlueGigaKickr(dravivioDeviceInfoBlueGiga info) : base(info)
		{
		}

		protected override void SetupController()
		{
			_controller = new dravivioDeviceBleKickr(WriteData,FinishCommandWithResult,this,RecordValue);
		}

		public override string ToString ()
		{
			if (devInfo.RepresentedTrainerInfo == null)
			{
				return "BLE Wahoo KICKR";
			}
			return base.ToString ();
		}
	}
}
