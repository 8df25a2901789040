/*
 * Exercises each BLE trainer and remote driver through FakeBleDevice. Tests feed notification
 * bytes with Receive and start commands with Run. They then check the values the driver records,
 * the events it raises, and the bytes it writes per characteristic. In several tests a write shows
 * up only after a later Receive, so a status or data packet is sent before LastWrite is read.
 * Timed behaviour, namely the Kettler session and the PowerBeam calibration requests, is covered
 * with real sleeps, so these tests take several seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using alroVel;
using alroVel.Device;
using alroVel.Device.BLE;
using alroVel.Device.Command;
using alroVel.Device.Controller;
using Xunit;
using CalibrationStatus = alroVel.Device.Controller.dravivioDeviceRollDownCalibrationController.dravivioDeviceRollDownCalibrationStatus;

namespace EvriNia.Tests.Devices
{
    public class DeviceDriverTests
    {
        [Fact]
        public void Bkool_RecordsMagnitudesAndWritesUserDataThenPowerThenWindAndTrack()
        {
            // The lambda runs before Driver is assigned. It builds the driver with the fake's
            // Write, FinishCommandWithResult and Record, and with the fake itself as its BLE
            // device.
            FakeBleDevice d = new FakeBleDevice(f => new dravivioDeviceBLEBkool(f.Write, f.FinishCommandWithResult, f, f.Record));
            Guid command = BleApi.GUID_CHAR_BKOOL_COMMAND;

            d.Receive(BleApi.GUID_CHAR_BKOOL_MAGNITUDES, 0x88, 0x13, 90, 0xC8, 0x00);
            Assert.Equal(new[] { 5.0, 90, 200 }, new[] { d.Value(dravivioAttribute.Speed), d.Value(dravivioAttribute.Cadence), d.Value(dravivioAttribute.Power) });
            // Receiving magnitudes alone has already produced one write on the command
            // characteristic, before any command was run.
            Assert.Equal(new byte[] { 0x37, 0x4C, 0x1D, 0, 0x80, 0x0C, 0, 0 }, d.LastWrite(command));

            // SetPower succeeds at once, but its bytes appear only after the next status
            // notification.
            Assert.True(d.Run(dravivioDeviceCommandType.SetPower, 250).Result.Success);
            d.Receive(BleApi.GUID_CHAR_BKOOL_STATUS, 0);
            Assert.Equal(new byte[] { 0x31, 0x2D, 0, 0, 0, 0, 0xE8, 0x03 }, d.LastWrite(command));

            d.Run(dravivioDeviceCommandType.SetResistanceControlType, dravivioDeviceTrainerControlMode.SlopeControl);
            d.Run(dravivioDeviceCommandType.SetSlope, 5f);
            d.Receive(BleApi.GUID_CHAR_BKOOL_STATUS, 0);
            Assert.Equal(new byte[] { 0x32, 0x2D, 0, 0, 0, 60, 127, 100 }, d.LastWrite(command));
            d.Receive(BleApi.GUID_CHAR_BKOOL_STATUS, 0);
            Assert.Equal(new byte[] { 0x33, 0x2D, 0, 0, 0, 0x14, 0x50, 80 }, d.LastWrite(command));
            // There are four writes in all: one after the magnitudes, one for power and two in
            // slope mode. SetResistanceControlType and SetSlope added no write by themselves.
            Assert.Equal(4, d.Writes.Count);
        }

        [Fact]
        public void Kettler_CountsButtonsFiltersPowerAndRunsTheSessionHandshake()
        {
            FakeBleDevice d = new FakeBleDevice(f => new dravivioDeviceBLEKettler(null, f.Write, f.FinishCommandWithResult, f, f.Record));
            List<RemoteControlActionType> actions = new List<RemoteControlActionType>();
            ((dravivioIDeviceRemoteControl)d.Driver).onRemoteControlAction += (r, a) => actions.Add(a);

            // Together the two button packets must yield exactly these seven actions, in this
            // order.
            d.Receive(BleApi.GUID_CHAR_KETTLER_Buttons, 2, 1, 0, 1, 0, 0xFF);
            d.Receive(BleApi.GUID_CHAR_KETTLER_Buttons, 0xFE, 0, 0, 0, 0, 0);
            Assert.Equal(new[] { RemoteControlActionType.Right, RemoteControlActionType.Right, RemoteControlActionType.Middle,
                RemoteControlActionType.RightLong, RemoteControlActionType.Left, RemoteControlActionType.Left, RemoteControlActionType.Left }, actions);

            // The first packet's power is filtered out, so Power stays null; the second packet's
            // is recorded as 150.
            d.Receive(BleApi.GUID_CHAR_POWER, 0, 0, 5, 0);
            Assert.Null(d.GetCurrentValueByAttribute(dravivioAttribute.Power));
            d.Receive(BleApi.GUID_CHAR_POWER, 0, 0, 150, 0);
            Assert.Equal(150, d.Value(dravivioAttribute.Power));
            // SetDislaySpeed only has to produce a result; its success is not checked.
            Assert.NotNull(d.Run(dravivioDeviceCommandType.SetDislaySpeed, 8.5f).Result);

            // The session key is read; five seconds later the session command goes out encrypted.
            Assert.Contains(BleApi.GUID_CHAR_KETTLER_Session_Key, d.Reads);
            d.Receive(BleApi.GUID_CHAR_KETTLER_Session_Key, 0x12, 0x34);
            // Sleeps past the five-second delay, sends a button packet, then polls for up to two
            // seconds for the encrypted session write.
            Thread.Sleep(5100);
            d.Receive(BleApi.GUID_CHAR_KETTLER_Buttons, 0, 0, 0, 0, 0, 0);
            Assert.True(SpinWait.SpinUntil(() => d.LastWrite(BleApi.GUID_CHAR_KETTLER_Secured_Command) != null, 2000));
            Aes aes = Aes.Create();
            aes.Key = new byte[16];
            byte[] plain = aes.DecryptEcb(d.LastWrite(BleApi.GUID_CHAR_KETTLER_Secured_Command), PaddingMode.PKCS7);
            // The first four decrypted bytes must be 0, 1 and then the two received session key
            // bytes in reverse order, 0x34 before 0x12.
            Assert.Equal(new byte[] { 0, 1, 0x34, 0x12 }, plain.Take(4));

            Thread.Sleep(100);
            d.Receive(BleApi.GUID_CHAR_KETTLER_Buttons, 0, 0, 0, 0, 0, 0);
            // After the handshake, the next button packet makes the driver write its target power.
            Assert.Equal(new byte[] { 100, 0 }, d.LastWrite(BleApi.GUID_CHAR_KETTLER_Target_Power));
        }

        [Fact]
        public void PowerBeam_CalibrationGoesFromInitThroughProgressToSuccess()
        {
            FakeBleDevice d = new FakeBleDevice(f => new dravivioDeviceBLEPowerBeam(f.Write, f.FinishCommandWithResult, f, f.Record));
            // Runs GetRollDownCalibrationStatus and casts the result to read its typed Value; the
            // cast throws if the driver returns a different result type.
            Func<CalibrationStatus> status = () => ((dravivioDeviceCommandResult<CalibrationStatus>)d.Run(dravivioDeviceCommandType.GetRollDownCalibrationStatus).Result).Value;

            // Stop fails while no calibration is running, and a second Start fails while the first
            // run is still in init.
            Assert.False(d.Run(dravivioDeviceCommandType.StopRollDownCalibration).Result.Success);
            Assert.True(d.Run(dravivioDeviceCommandType.StartRollDownCalibration).Result.Success);
            Assert.False(d.Run(dravivioDeviceCommandType.StartRollDownCalibration).Result.Success);
            Assert.Equal(CalibrationStatus.Calibration_Init, status());

            // A speed of 9 is recorded before the first packet. That packet then moves the status
            // to Calibration_Progress, and one mode request is written.
            d.Record(dravivioAttribute.Speed, 9, 0);
            d.Receive(BleApi.GUID_CHAR_POWERBEAM, new byte[10]);
            Assert.Equal(CalibrationStatus.Calibration_Progress, status());
            Assert.Equal(new byte[] { 0, 0x10, 0x04, 0, 0, 0, 0, 0, 0, 0 }, d.LastWrite(BleApi.GUID_CHAR_POWERBEAM));
            // A mode goes out once a second, five times at most.
            for (int i = 0; i < 5; i++)
            {
                Thread.Sleep(1010);
                d.Receive(BleApi.GUID_CHAR_POWERBEAM, new byte[10]);
            }
            Assert.Equal(5, d.Writes.Count);

            // This packet ends calibration with success and sets the roll-down time that the next
            // command reads back as 2.812.
            d.Receive(BleApi.GUID_CHAR_POWERBEAM, 0x1f, 0x0f, 9, 0x10, 0xfc, 0x0a, 5, 0xb4, 3, 5);
            Assert.Equal(CalibrationStatus.Calibration_Success, status());
            Assert.Equal(2.812f, ((dravivioDeviceCommandResult<float>)d.Run(dravivioDeviceCommandType.GetRollDownCalibrationRollDownTime).Result).Value);

            // A new run asks for mode 0x04 again.
            Assert.True(d.Run(dravivioDeviceCommandType.StartRollDownCalibration).Result.Success);
            Thread.Sleep(1010);
            d.Receive(BleApi.GUID_CHAR_POWERBEAM, new byte[10]);
            Assert.Equal(6, d.Writes.Count);
            Assert.Equal(0x04, d.LastWrite(BleApi.GUID_CHAR_POWERBEAM)[2]);
        }

        [Fact]
        public void RemoteControl_RaisesOneActionPerButtonBit()
        {
            FakeBleDevice d = new FakeBleDevice(f => new dravivioDeviceBLERemoteControl(f.Write, f.FinishCommandWithResult, f, f.Record));
            List<RemoteControlActionType> actions = new List<RemoteControlActionType>();
            ((dravivioIDeviceRemoteControl)d.Driver).onRemoteControlAction += (r, a) => actions.Add(a);

            // One packet with five bits set raises five actions in ascending bit order, and the
            // second packet adds the sixth.
            d.Receive(BleApi.GUID_CHAR_REMOTECONTROL_RX, 0x01 | 0x04 | 0x10 | 0x20 | 0x40);
            d.Receive(BleApi.GUID_CHAR_REMOTECONTROL_RX, 0x02);
            Assert.Equal(new[] { RemoteControlActionType.Right, RemoteControlActionType.Left, RemoteControlActionType.RightLong,
                RemoteControlActionType.MiddleLong, RemoteControlActionType.LeftLong, RemoteControlActionType.Middle }, actions);
        }

        /// <summary>
        /// Prefixes the page with four bytes, the third being the given type, and appends a
        /// checksum that XORs every byte before it. For the prefix A4 09 4E 05, the running value
        /// goes 0xAD, 0xE3, 0xE6 before the page bytes are folded in.
        /// </summary>
        private static byte[] Frame(byte type, params byte[] page)
        {
            byte[] frame = new byte[] { 0xA4, 0x09, type, 0x05 }.Concat(page).ToArray();
            return frame.Concat(new[] { frame.Aggregate((byte)0, (x, b) => (byte)(x ^ b)) }).ToArray();
        }

        [Fact]
        public void TacxFEC_ReadsTrainerPagesAndWritesTargetsAsAcknowledgedPages()
        {
            dravivioDeviceCommandType[] changed = null;
            // The last argument receives arrays of command types from the driver, and the test
            // keeps the most recent one in changed.
            FakeBleDevice d = new FakeBleDevice(f => new dravivioDeviceBLETacxFEC(f.Write, f.FinishCommandWithResult, f, f.Record, c => changed = c));

            d.Receive(BleApi.GUID_CHAR_TACX_FEC_TX, Frame(0x4E, 0x19, 1, 88, 0, 0, 0x2C, 0x01, 0));
            d.Receive(BleApi.GUID_CHAR_TACX_FEC_TX, Frame(0x4E, 0x10, 0x19, 0, 0, 0x88, 0x13, 0xFF, 0));
            Assert.Equal(new[] { 88, 300, 5.0 }, new[] { d.Value(dravivioAttribute.Cadence), d.Value(dravivioAttribute.Power), d.Value(dravivioAttribute.Speed) });
            // Exactly these three frames, in this order, must have been written by the driver in
            // reply to the two data pages.
            Assert.Equal(new[] {
                Frame(0x4F, 0x46, 0xFF, 0xFF, 0xFF, 0xFF, 0x01, 0x36, 0x01),
                Frame(0x4F, 0x37, 0x4C, 0x1D, 0, 0x80, 0x0C, 0, 0),
                Frame(0x4F, 0x31, 0xFF, 0, 0, 0, 0, 0x90, 0x01) }, d.Writes.Select(w => w.Item2));

            // After this page the reported set includes SetPower but not SetSlope.
            d.Receive(BleApi.GUID_CHAR_TACX_FEC_TX, Frame(0x4E, 0x36, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x02));
            Assert.Contains(dravivioDeviceCommandType.SetPower, changed);
            Assert.DoesNotContain(dravivioDeviceCommandType.SetSlope, changed);

            // As with the other drivers, the power target is written only after the next data page
            // arrives.
            d.Run(dravivioDeviceCommandType.SetPower, 250);
            d.Receive(BleApi.GUID_CHAR_TACX_FEC_TX, Frame(0x4E, 0x19, 1, 88, 0, 0, 0x2C, 0x01, 0));
            Assert.Equal(Frame(0x4F, 0x31, 0xFF, 0, 0, 0, 0, 0xE8, 0x03), d.LastWrite(BleApi.GUID_CHAR_TACX_FEC_RX));
        }

        [Fact]
        public void Kickr_DecodesCyclingPowerAndWritesErgOnTheWahooCharacteristic()
        {
            FakeBleDevice d = new FakeBleDevice(f => new dravivioDeviceBleKickr(f.Write, f.FinishCommandWithResult, f, f.Record));

            // Speed and cadence need two packets because they come from the change between
            // successive ones; exactly the two asserted writes have gone out by then.
            d.Receive(BleApi.GUID_CHAR_POWER, 0x30, 0, 0xFA, 0, 10, 0, 0, 0, 0, 0, 5, 0, 0, 0);
            d.Receive(BleApi.GUID_CHAR_POWER, 0x30, 0, 0xFA, 0, 12, 0, 0, 0, 0, 0x08, 6, 0, 0, 0x03);
            Assert.Equal(250, d.Value(dravivioAttribute.Power));
            Assert.Equal(4.192, d.Value(dravivioAttribute.Speed), 6);
            Assert.Equal(80, d.Value(dravivioAttribute.Cadence), 6);
            Assert.Equal(new[] { new byte[] { 0x20, 0xEE, 0xFC }, new byte[] { 0x42, 100, 0 } }, d.Writes.Select(w => w.Item2));

            // The power target goes to the Kickr trainer characteristic after the next combo
            // notification.
            d.Run(dravivioDeviceCommandType.SetPower, 250);
            d.Receive(BleApi.GUID_CHAR_COMBO, 0);
            Assert.Equal(new byte[] { 0x42, 0xFA, 0 }, d.LastWrite(BleApi.GUID_CHAR_KICKR_TRAINER));
        }
    }
}
