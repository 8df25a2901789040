using System;

namespace alroVel.Device.BLE
{
    /// <summary>
    /// CycleOps trainers: power and speed come over the standard cycling power service; the
    /// resistance is written to the CycleOps control characteristic in the ten-byte frame the
    /// PowerBeam calibration uses (00 10, mode, 00, value little endian).
    /// </summary>
    public class dravivioDeviceBLECycleopsTrainer : dravivioDeviceBLETrainerController
    {
        // Mode numbers next to the calibration's 0x04/0x05: PLACEHOLDER (README), CycleOps
        // publishes no protocol.
        private const byte MODE_POWER = 0x01;
        private const byte MODE_SLOPE = 0x02;

        public dravivioDeviceBLECycleopsTrainer(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recordMethod, settingsChangeDelagate settingChange = null)
            : base(writeMethod, commandMethod, controlledDevice, recordMethod, settingChange)
        {
        }

        /// <summary>
        /// Target power in W, or the slope in 0.01 %.
        /// </summary>
        protected override void SendData()
        {
            short value = slopeMode ? (short)Math.Round(targetSlope * 100) : (short)targetPower;
            byte[] mess = new byte[10];
            mess[1] = 0x10;
            mess[2] = slopeMode ? MODE_SLOPE : MODE_POWER;
            BitConverter.GetBytes(value).CopyTo(mess, 4);
            writeMethod(BleApi.GUID_POWERBEAM, BleApi.GUID_CHAR_POWERBEAM, mess, false, true);
        }
    }
}
