using System;
using System.Linq;
using alroVel.Device.Settings;

namespace alroVel.Device.BLE
{
    /// <summary>
    /// Trainers speaking ANT+ FE-C over BLE (Tacx): every message is an ANT frame (A4, length,
    /// type, channel, an eight-byte data page, XOR checksum) notified on TX and written to RX.
    /// Pages read: 16 general data (speed), 25 trainer data (cadence, power), 54 capabilities.
    /// Pages written: 49 target power, 51 track resistance, 55 user configuration (encoded as the
    /// Bkool commands, which are these pages), 70 request.
    /// </summary>
    public class dravivioDeviceBLETacxFEC : dravivioDeviceBLETrainerController
    {
        private const byte SYNC = 0xA4, ACKNOWLEDGED = 0x4F, CHANNEL = 0x05;
        private bool configured;

        public dravivioDeviceBLETacxFEC(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recordMethod, settingsChangeDelagate settingChange)
            : base(writeMethod, commandMethod, controlledDevice, recordMethod, settingChange)
        {
        }

        /// <summary>
        /// True: a write counts as done without waiting for the trainer's acknowledgement.
        /// </summary>
        public bool IgnoreConfirmation { get; set; }

        public override void ReceiveData(Guid characteristic, byte[] data)
        {
            base.ReceiveData(characteristic, data);
            if (characteristic != BleApi.GUID_CHAR_TACX_FEC_TX || data.Length < 13 || data[0] != SYNC)
                return;
            byte[] page = data.Skip(4).Take(8).ToArray();
            switch (page[0])
            {
                case 0x10:
                    RecordData(new[] { new dravivioAttributeValue(dravivioAttribute.Speed, BitConverter.ToUInt16(page, 4) / 1000.0) }, ReaderSource.Standard_sensor);
                    break;
                case 0x19:
                    RecordData(new[] {
                        new dravivioAttributeValue(dravivioAttribute.Cadence, page[2]),
                        new dravivioAttributeValue(dravivioAttribute.Power, page[5] | (page[6] & 0x0F) << 8) }, ReaderSource.Standard_sensor);
                    break;
                case 0x36:
                    // Bit 1: target power mode, bit 2: simulation mode.
                    settingChange?.Invoke(GetSupportedCommands().Where(c =>
                        (c != dravivioDeviceCommandType.SetPower || (page[7] & 0x02) > 0) && (c != dravivioDeviceCommandType.SetSlope || (page[7] & 0x04) > 0)).ToArray());
                    break;
            }
        }

        protected override void SendData()
        {
            if (!configured)
            {
                // Ask once for the capabilities page, and tell the trainer the weights.
                dravivioDeviceUserDefinedEnvironment environment = Settings as dravivioDeviceUserDefinedEnvironment;
                configured = Send(new byte[] { 0x46, 0xFF, 0xFF, 0xFF, 0xFF, 0x01, 0x36, 0x01 })
                    & Send(dravivioDeviceBLEBkool.UserConfigurationCommandWithUserWeight(environment != null ? environment.User.Weight : 75, environment != null ? environment.Bike.Weight : 10));
            }
            Send(slopeMode ? dravivioDeviceBLEBkool.TrackResistanceCommand(0xFF, targetSlope, 0.0040) : dravivioDeviceBLEBkool.TargetPowerCommand(0xFF, targetPower));
        }

        public override void DeviceDisconnected()
        {
            base.DeviceDisconnected();
            configured = false;
        }

        private bool Send(byte[] page)
        {
            byte[] message = new byte[] { SYNC, 0x09, ACKNOWLEDGED, CHANNEL }.Concat(page).ToArray();
            message = message.Concat(new[] { message.Aggregate((byte)0, (x, b) => (byte)(x ^ b)) }).ToArray();
            return writeMethod(BleApi.GUID_TACX_FEC, BleApi.GUID_CHAR_TACX_FEC_RX, message, !IgnoreConfirmation, IgnoreConfirmation);
        }
    }
}
