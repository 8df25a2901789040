/*
 * Feeds power and cadence through separate smoothers before they reach the base RecordValue, and
 * passes other attributes through unchanged. It uses a dravivioDeviceBLEIC400 controller.
 */
using System;
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
	public class dravivioDeviceBlueGigaIC400 : dravivioDeviceBlueGiga
	{
		/// <summary>
		/// Each attribute keeps its own smoother, so power and cadence samples never mix.
		/// </summary>
		private dravivioDeviceValueSmoothing cadSmoother = new dravivioDeviceValueSmoothing(5, TimeSpan.FromSeconds(3));
		private dravivioDeviceValueSmoothing pwrSmoother = new dravivioDeviceValueSmoothing(5, TimeSpan.FromSeconds(3));

		public dravivioDeviceBlueGigaIC400() : base()
		{
		}

		public dravivioDeviceBlueGigaIC400(dravivioDeviceInfoBlueGiga bleInfo) : base(bleInfo)
		{
		}

		protected override void RecordValue(dravivioAttribute atr, double value, int priority)
		{
			if (atr == dravivioAttribute.Power)
			{
				base.RecordValue(atr, pwrSmoother.RecordValue(value), priority);
				return;
			}
			if (atr == dravivioAttribute.Cadence)
			{
				base.RecordValue(atr, cadSmoother.RecordValue(value), priority);
				return;
			}
			base.RecordValue(atr, value, priority);
		}

		protected override void SetupController()
		{
			_controller = new dravivioDeviceBLEIC400(WriteData, FinishCommandWithResult, this, RecordValue);
		}

		/// <summary>
		/// The fixed name is used only when no represented trainer info is set.
		/// </summary>
		public override string ToString()
		{
			if (devInfo.RepresentedTrainerInfo == null)
			{
				return "BLE CycleOps IC400";
			}
			return base.ToString();
		}
	}
}
