/*
 * Sets up the Elite device by building a dravivioDeviceBLEElite controller. It passes the
 * represented trainer info along with the write, command-finish and record callbacks.
 */
using System.Timers;
using alroVel.Device;
using alroVel.Device.BLE;
using alroVel.Device.BLE.Characteristicdata;
using alroVel.Device.Command;
using alroVel.Device.PowerModel;
using alroVel.Helper.Extensions;
using alroVel.Logging;

namespace alroVel.Device.BlueGiga.DeviceType
{
	public class dravivioDeviceBlueGigaElite : dravivioDeviceBlueGiga
	{
		public dravivioDeviceBlueGigaElite() : base()
		{
		}

		public dravivioDeviceBlueGigaElite(dravivioDeviceInfoBlueGiga bleInfo)
			: base(bleInfo)
		{
		}

		protected override void SetupController()
		{
			_controller = new dravivioDeviceBLEElite(DeviceInfo.RepresentedTrainerInfo, WriteData, FinishCommandWithResult, this, RecordValue);
		}
	}
}
