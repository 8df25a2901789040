/*
 * Binds a dravivioDeviceBLETacxFEC controller, which can replace this device's supportedCommands
 * at any time through the OnCommandsSettingsChange callback.
 */
using alroVel.Device;
using alroVel.Device.BLE;
using alroVel.Device.Command;
using alroVel.Device.Settings;

namespace alroVel.Device.BlueGiga.DeviceType
{
	public class dravivioDeviceTacxFECTrainer : dravivioDeviceBlueGiga
	{
		public dravivioDeviceTacxFECTrainer() : base()
		{
		}

		public dravivioDeviceTacxFECTrainer(dravivioDeviceInfoBlueGiga bleInfo) : base(bleInfo)
		{
		}

		void OnCommandsSettingsChange(dravivioDeviceCommandType[] newCommandsList)
		{
			// Replaces the whole list rather than merging into it.
			supportedCommands = newCommandsList;
		}

		protected override void SetupController()
		{
			// IgnoreConfirmation is set to false right after construction.
			_controller = new dravivioDeviceBLETacxFEC(WriteData, FinishCommandWithResult, this, RecordValue, OnCommandsSettingsChange);
			((dravivioDeviceBLETacxFEC)_controller).IgnoreConfirmation = false;
		}

		public override string ToString()
		{
			if (devInfo.RepresentedTrainerInfo == null)
			{
				return "BLE Tacx Trainer over FE-C";
			}
			return base.ToString();
		}
	}
}
