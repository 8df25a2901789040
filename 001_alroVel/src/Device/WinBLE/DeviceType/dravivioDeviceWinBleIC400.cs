/*
 * Windows BLE device driven by a dravivioDeviceBLEIC400 controller that smooths two readings
 * before they are recorded. The controller reports values through this class's RecordValue
 * override. Power and cadence each pass through their own dravivioDeviceValueSmoothing instance,
 * built with 5 and a three-second span, and the smoothed result goes to the base RecordValue.
 * Every other attribute is recorded unchanged.
 */
using System;
using alroVel.Device.BLE;
using alroVel.Device.BlueGiga;

namespace alroVel.Device.WinBLE.DeviceType
{
    public class dravivioDeviceWinBleIC400:dravivioDeviceWinBle
    {
        /// <summary>
        /// Each attribute has its own smoother, so power and cadence samples never mix. The early
        /// returns keep a smoothed value from also being recorded raw by the final call.
        /// </summary>
        override protected void RecordValue(dravivioAttribute atr, double value, int priority)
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

        /// <summary>
        /// cadence smoother
        /// </summary>
        private dravivioDeviceValueSmoothing cadSmoother = new dravivioDeviceValueSmoothing(5, TimeSpan.FromSeconds(3));
        /// <summary>
        /// power smoother 
        /// </summary>
        private dravivioDeviceValueSmoothing pwrSmoother = new dravivioDeviceValueSmoothing(5, TimeSpan.FromSeconds(3));
 
 
        public dravivioDeviceWinBleIC400()
        {

        }

        public dravivioDeviceWinBleIC400(dravivioDeviceWinBleInfo bleInfo)
            :base(bleInfo)
        {

        }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLEIC400(WriteData,
                FinishCommandWithResult,
                this, RecordValue);
        }
        public override string ToString()
        {
            // Without represented trainer info, the base name is replaced by a fixed label.
            if (devInfo.RepresentedTrainerInfo != null)
                return base.ToString();
            else
                return "BLE CycleOps IC400";
        }

    }
}
