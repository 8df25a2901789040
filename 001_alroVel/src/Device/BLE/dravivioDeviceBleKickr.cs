using System;
using alroVel.Device.Settings;

namespace alroVel.Device.BLE
{
    /// <summary>
    /// Wahoo KICKR: power over the standard cycling power service, resistance through Wahoo's
    /// published trainer characteristic in that service (unlock, ERG, simulation and grade).
    /// </summary>
    public class dravivioDeviceBleKickr : dravivioDeviceBLETrainerController
    {
        private const byte OP_UNLOCK = 0x20, OP_ERG = 0x42, OP_SIM = 0x43, OP_GRADE = 0x46;
        private bool unlocked, simulation;

        public dravivioDeviceBleKickr(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recordMethod)
            : base(writeMethod, commandMethod, controlledDevice, recordMethod)
        {
        }

        protected override void SendData()
        {
            // Unlocking is retried on every send until a write succeeds.
            if (!unlocked)
                unlocked = Write(OP_UNLOCK, 0xEE, 0xFC);
            if (!slopeMode)
            {
                // Leaving slope mode clears this, so the simulation parameters are sent again on
                // return.
                simulation = false;
                Write(OP_ERG, Word(targetPower));
                return;
            }
            if (!simulation)
            {
                // Rider and bike in 0.01 kg, rolling resistance 0.004 in 0.0001, wind 0.51 in 0.001.
                dravivioDeviceUserDefinedEnvironment environment = Settings as dravivioDeviceUserDefinedEnvironment;
                // 85 kg is used without a user-defined environment. For 75 + 10 kg the value sent
                // is 8500.
                double weight = environment != null ? environment.User.Weight + environment.Bike.Weight : 85;
                byte[] w = Word(weight * 100), crr = Word(40), wind = Word(510);
                // Marked as sent only when the write succeeded, so a failed write is retried next
                // time.
                simulation = Write(OP_SIM, w[0], w[1], crr[0], crr[1], wind[0], wind[1]);
            }
            // Grade -100..100 % mapped to 0..65535.
            Write(OP_GRADE, Word((MathHelper.Clamp(targetSlope / 100.0, -1, 1) + 1) * 32767.5));
        }

        public override void DeviceDisconnected()
        {
            base.DeviceDisconnected();
            // After a reconnect the trainer needs unlocking and the simulation parameters again.
            unlocked = simulation = false;
        }

        /// <summary>
        /// Rounded, then clamped to 0..65535. A grade of 5 % gives 34405.875, sent as 34406.
        /// </summary>
        private static byte[] Word(double value)
        {
            return BitConverter.GetBytes((ushort)MathHelper.Clamp(Math.Round(value), 0, ushort.MaxValue));
        }

        private bool Write(byte opCode, params byte[] parameters)
        {
            byte[] data = new byte[parameters.Length + 1];
            data[0] = opCode;
            parameters.CopyTo(data, 1);
            // The return value decides whether the unlock and simulation writes are retried.
            return writeMethod(BleApi.GUID_POWER, BleApi.GUID_CHAR_KICKR_TRAINER, data, true, false);
        }
    }
}
