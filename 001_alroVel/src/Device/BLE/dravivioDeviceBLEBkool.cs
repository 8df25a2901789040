/*
 * Drives a smart trainer over BLE by writing 8-byte command frames to the trainer's command
 * characteristic, and every write is triggered by an incoming notification in ReceiveData rather
 * than by a timer. StartCommand only stores the target watts, slope or control mode, and when the
 * changed value belongs to the active mode it resets lastSendResistance so the next notification
 * sends it at once. On each notification the class first sends user configuration if the weights
 * changed or 5 minutes passed. Otherwise it sends the resistance for the current mode, throttled
 * to one write per 2 seconds. In slope mode a wind-resistance frame takes that notification's
 * write slot whenever 60 seconds have passed since the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using alroVel.Device.BLE;
using alroVel.Device;
using alroVel.Device.Command;
using alroVel.Device.BLE.Characteristicdata;
using alroVel.Logging;
using alroVel.Device.Settings;

namespace alroVel.Device.BLE
{
    public class dravivioDeviceBLEBkool: dravivioDeviceBLEController
	{
		/// <summary>
		/// Written as byte 1 of the target power, wind resistance and track resistance frames.
		/// </summary>
		public const byte BkoolSensorRouvyPartnerID = 0x2D;


		/// <summary>
		/// Each value is byte 0 of the frame built by the matching static command builder below.
		/// </summary>
		private enum dravivioBleBkoolSensorControlCommand
		{
			UserConfiguration = 0x37,
			TargetPower = 0x31,
			WindResistace = 0x32,
			TrackResistance = 0x33,
		}

		/// <summary>
		/// SendResistance skips a write when the last one is newer than this; a value of MinValue
		/// in lastSendResistance always gives a large elapsed time and so forces a send.
		/// </summary>
		private const float BkoolResistanceSetIntervalInSec = 2;

        /// <summary>
        /// Adds power, slope and control-mode commands to the commands the base controller reports.
        /// </summary>
        public override dravivioDeviceCommandType[] GetSupportedCommands()
        {
			List<dravivioDeviceCommandType> res = new List<dravivioDeviceCommandType>();
            res.AddRange(base.GetSupportedCommands());
			res.AddRange(new dravivioDeviceCommandType[] {
				dravivioDeviceCommandType.SetPower,
				dravivioDeviceCommandType.SetSlope,
				dravivioDeviceCommandType.GetResistanceControlType,
				dravivioDeviceCommandType.SetResistanceControlType
			});
			return res.ToArray();
        }
		public dravivioDeviceBLEBkool(dravivioDeviceBLEController.writeAction writeMethod,
           dravivioDeviceBLEController.FinishCommandWithResultDelegate commandMethod,
           dravivioIBleDevice controlledDevice,
           dravivioDeviceBLEController.recordAction recMethod):
            base(writeMethod, commandMethod, controlledDevice, recMethod)
        {

        }

		/// <summary>
		/// Slope in percent; TrackResistanceCommand multiplies it by 0.01 before encoding.
		/// </summary>
		protected float resistanceSlope;
		protected int resistanceWat = 25;
		/// <summary>
		/// False means power control and true means slope control; this selects the frame
		/// SendResistance writes.
		/// </summary>
		private bool slopeMode = false;
		/// <summary>
		/// Set from bit 0x10 of the status characteristic in ReceiveData.
		/// </summary>
		private bool _trainerLocked = false;
        /// <summary>
        /// Returns false without finishing the command when the base rejects it or a required
        /// parameter is null. Command types not handled here still return true.
        /// </summary>
        public override bool StartCommand(dravivioDeviceCommand cmd)
        {
            if (!base.StartCommand(cmd))
                return false;
            switch (cmd.CommandType)
            {
                case dravivioDeviceCommandType.SetPower:
                    if (cmd.Parameter == null)
                        return false;
                    // Only a changed value that applies to the active mode clears the throttle, so
                    // repeating the same target never triggers an extra write.
                    if (resistanceWat != (int)cmd.Parameter)
                    {
                        resistanceWat = (int)cmd.Parameter;
                        if (!slopeMode)
                        {
                            lastSendResistance = DateTime.MinValue;
                        }
                    }
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                    break;
                case dravivioDeviceCommandType.SetSlope:
                    if (cmd.Parameter == null)
                        return false;
                    if (resistanceSlope != (float)cmd.Parameter)
                    {
                        resistanceSlope = (float)cmd.Parameter;
                        if (slopeMode)
                        {
                            lastSendResistance = DateTime.MinValue;
                        }
                    }
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                    break;
                case dravivioDeviceCommandType.GetResistanceControlType:
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<dravivioDeviceTrainerControlMode>(true, slopeMode ? dravivioDeviceTrainerControlMode.SlopeControl : dravivioDeviceTrainerControlMode.PowerControl));
                    break;
                case dravivioDeviceCommandType.SetResistanceControlType:
                    if (cmd.Parameter == null)
                        return false;
                    // Switching mode does not clear the throttle, so the new mode's value goes out
                    // at the next allowed slot, up to 2 seconds later.
                    slopeMode = (dravivioDeviceTrainerControlMode)cmd.Parameter == dravivioDeviceTrainerControlMode.SlopeControl;
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                    break;
            }
            return true;
        }

		/// <summary>
		/// MinValue makes the first NeedSetUserData call return true, so user configuration is the
		/// first frame sent.
		/// </summary>
		private DateTime lastSendUserSettings = DateTime.MinValue;
		/// <summary>
		/// Defaults used when Settings is not a user-defined environment; they also hold the last
		/// weights actually sent.
		/// </summary>
		float _lastSendUserWeight = 75.0f;
		float _lastSendBikeWeight = 10.0f;

		/// <summary>
		/// True when either weight differs from the last sent value or more than 300 seconds passed
		/// since the last send.
		/// </summary>
		private bool NeedSetUserData() 
		{
            TimeSpan elapsed = DateTime.Now.Subtract(lastSendUserSettings);
			bool res = false;
			if (Settings != null)
			{
				dravivioDeviceUserDefinedEnvironment udSettings = Settings as dravivioDeviceUserDefinedEnvironment;
				if (udSettings != null)
				{
					res = res || (udSettings.User.Weight != _lastSendUserWeight);
					res = res || (udSettings.Bike.Weight != _lastSendBikeWeight);
				}
			}
			res = res || (elapsed.TotalSeconds > 5 * 60);
			return res;
		}
		private DateTime lastSendWindResistance = DateTime.MinValue;

		/// <summary>
		/// True when more than 60 seconds passed since the last wind-resistance frame, and always
		/// true before the first one.
		/// </summary>
		private bool NeedSetWindResistance()
		{
			TimeSpan elapsed = DateTime.Now.Subtract(lastSendWindResistance);
			return (elapsed.TotalSeconds > 60);
		}

		/// <summary>
		/// Combo and power notifications return early, so they trigger no write and do not reach
		/// the base. Every other characteristic leads to exactly one write attempt here before the
		/// base handles it.
		/// </summary>
		public override void ReceiveData(Guid characteristic, byte[] data)
		{
			if ((characteristic == BleApi.GUID_CHAR_COMBO) ||
				(characteristic == BleApi.GUID_CHAR_POWER))
				return;

			if (characteristic == BleApi.GUID_CHAR_BKOOL_STATUS)
			{
				// Bit 0x20 clears lastSendUserSettings, so NeedSetUserData below is true and user
				// configuration is resent on this same notification.
				byte status = data[0];
				_trainerLocked = ((status & 0x10) > 0);
				if ((status & 0x20) > 0)
				{
					lastSendUserSettings = DateTime.MinValue;
				}

			}
			if (characteristic == BleApi.GUID_CHAR_BKOOL_MAGNITUDES)
			{
				BleBkoolMagnitudes bikeParams = new BleBkoolMagnitudes(data);
				RecordData(new dravivioAttributeValue[] { 
							new dravivioAttributeValue(dravivioAttribute.Cadence, bikeParams.InstantCadence),
							new dravivioAttributeValue(dravivioAttribute.Power,bikeParams.InstantPower),
							new dravivioAttributeValue(dravivioAttribute.Speed,bikeParams.InstantSpeed)
						},
						ReaderSource.Bkool_trainer);
			}

			// User configuration has priority, so resistance waits for the next notification.
			if (NeedSetUserData())
			{
				SendUserData();
			}
			else
			{
				SendResistance();
			}
			base.ReceiveData(characteristic, data);
		}


		DateTime lastSendResistance = DateTime.MinValue;
		private void SendResistance()
		{
			// The check elapsed > 0 lets a timestamp that lies in the future through as well. For
			// example, a send 1.5 s ago is skipped and one 2.1 s ago goes out.
			TimeSpan elapsed = DateTime.Now.Subtract(lastSendResistance);
			if (slopeMode)
			{
				// The wind frame bypasses the 2 second throttle and does not update
				// lastSendResistance. The slope frame waits for the next notification.
				if (NeedSetWindResistance())
				{
					SendWindResistance();
					return;
				}
				if ((elapsed.TotalSeconds > 0) && (elapsed.TotalSeconds < BkoolResistanceSetIntervalInSec))
					return;
				// The rolling resistance of 0.0040 encodes as 80 in byte 7.
				writeMethod(BleApi.GUID_BKOOL_SERVICE, BleApi.GUID_CHAR_BKOOL_COMMAND, TrackResistanceCommand(BkoolSensorRouvyPartnerID, resistanceSlope, 0.0040f), false, true);
			}
			else
			{
				if ((elapsed.TotalSeconds > 0) && (elapsed.TotalSeconds < BkoolResistanceSetIntervalInSec))
					return;
				writeMethod(BleApi.GUID_BKOOL_SERVICE, BleApi.GUID_CHAR_BKOOL_COMMAND, TargetPowerCommand(BkoolSensorRouvyPartnerID, resistanceWat), false, true);
			}
			lastSendResistance = DateTime.Now;
		}

		private void SendWindResistance()
		{
			// Encodes as coefficient byte 60, speed byte 127 and drafting byte 100.
			writeMethod(BleApi.GUID_BKOOL_SERVICE, BleApi.GUID_CHAR_BKOOL_COMMAND, WindResistanceCommand(BkoolSensorRouvyPartnerID, 0.60f, 0, 1.0), false, true);
			lastSendWindResistance = DateTime.Now;
		}

		/// <summary>
		/// Stores the weights it sends, so NeedSetUserData compares against them until Settings
		/// changes.
		/// </summary>
		private void SendUserData()
		{
			float bikeWeight = _lastSendBikeWeight;
			float userWeight = _lastSendUserWeight;
			if (Settings != null)
			{
				dravivioDeviceUserDefinedEnvironment udSettings = Settings as dravivioDeviceUserDefinedEnvironment;
				if (udSettings != null)
				{
					bikeWeight = udSettings.Bike.Weight;
					userWeight = udSettings.User.Weight;
				}
			}
			_lastSendUserWeight = userWeight;
			_lastSendBikeWeight = bikeWeight;
			writeMethod(BleApi.GUID_BKOOL_SERVICE, BleApi.GUID_CHAR_BKOOL_COMMAND, UserConfigurationCommandWithUserWeight(userWeight, bikeWeight), false, true);
			lastSendUserSettings = DateTime.Now;
		}

		public static byte[] UserConfigurationCommandWithUserWeight(double userWeight, double bikeWeight)
		{
			// User weight times 100, clamped to 0..655 so it fits 16 bits, is written
			// little-endian in bytes 1-2: 75 kg gives 7500 = 0x1D4C, sent as 0x4C, 0x1D. Bike
			// weight times 20 (at most 1000) is split into 12 bits: the low nibble goes to the
			// high nibble of byte 4 and bits 4-11 go to byte 5. For example, 10 kg gives 200 =
			// 0xC8, sent as 0x80, 0x0C.
			ushort htot = (ushort)(MathHelper.Clamp(userWeight, 0, 655) * 100.0);
			ushort ht = (ushort)(MathHelper.Clamp(bikeWeight, 0, 50.0) * 20.0);

			return new byte[] {
				(byte)dravivioBleBkoolSensorControlCommand.UserConfiguration,
				(byte)(htot & 0xFF),
				(byte)((htot&0xFF00) >> 8),
				0,
				(byte)((ht&0xF) << 4),
				(byte)((ht&0x0fF0) >> 4),
				0,
				0
			};
		}

		public static byte[] TargetPowerCommand(byte partnerID, int watts)
		{
			// Watts clamped to 0..4000 and times 4, written little-endian in bytes 6-7: 250 W
			// gives 1000 = 0x03E8, sent as 0xE8, 0x03.
			ushort encW = (ushort)(MathHelper.Clamp(watts, 0, 4000) * 4);
			return new byte[] { (byte)dravivioBleBkoolSensorControlCommand.TargetPower, partnerID, 0, 0, 0, 0, (byte)(encW & 0xFF), (byte)((encW & 0xFF00) >> 8) };
		}

		public static byte[] WindResistanceCommand(byte partnerID, double windResistanceCoef, double windSpeed, double draftingFactor)
		{
			// Speed times 3.6, offset by 127: 0 gives 127, 35 gives 253 and -35 gives 1. The
			// coefficient and drafting factor are scaled by 100, so 0.60 gives 60 and the maximum
			// 1.86 gives 186.
			byte speedAsByte = (byte)(MathHelper.Clamp(windSpeed, -35, 35) * 3.6 + 127);
			byte wrc = (byte)(MathHelper.Clamp(windResistanceCoef, 0, 1.86) * 100);
			byte df = (byte)(MathHelper.Clamp(draftingFactor, 0, 1) * 100);

			return new byte[] { (byte)dravivioBleBkoolSensorControlCommand.WindResistace, partnerID, 0, 0, 0, wrc, speedAsByte, df };
		}

		public static byte[] TrackResistanceCommand(byte partnerID, double slope, double rollingResistanceCoef)
		{
			// Converts percent to a fraction, clamps it to ±2.0, then scales by 10000 and offsets
			// by 20000, giving a range of 0..40000. A slope of 0 gives 20000 = 0x4E20, sent as
			// 0x20, 0x4E in bytes 5-6. The rolling coefficient times 20000 goes in byte 7, at most
			// 254.
			slope = slope * 0.01;
			ushort tilt = (ushort)(MathHelper.Clamp(slope, -2.0, 2.0) * 10000 + 20000);
			byte rrc = (byte)(MathHelper.Clamp(rollingResistanceCoef, 0, 0.0127) * 20000);
			return new byte[] { (byte)dravivioBleBkoolSensorControlCommand.TrackResistance, partnerID, 0, 0, 0, (byte)(tilt & 0xFF), (byte)((tilt & 0xFF00) >> 8), rrc };
		}
	}
}
