/*
 * Turns notifications from a connected BLE device into recorded attribute values, and passes
 * command results on through callbacks given at construction. ReceiveData caches each
 * characteristic's latest payload, then decodes heart rate, cycling power and speed/cadence
 * payloads. Wheel and crank counts become speed and cadence by differencing against the previous
 * sample, which is kept in fields. Decoded values go out through RecordData to the record
 * callback, with the ReaderSource as priority. DeviceDisconnected resets the cache and the
 * previous counts, so the first sample after a reconnect only seeds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using alroVel.Device.Settings;
using log4net;

namespace alroVel.Device.BLE
{
    /// <summary>
    /// Driver of a BLE device: decodes the data the device notifies and turns commands into
    /// writes. This base decodes the standard heart rate, cycling power and speed/cadence
    /// measurements; the trainer drivers add their own protocols.
    /// </summary>
    public class dravivioDeviceBLEController
    {
        public delegate bool writeAction(Guid service, Guid characteristic, byte[] data, bool waitForResult, bool completeIfNoResult);
        public delegate void FinishCommandWithResultDelegate(dravivioDeviceCommand cmd, dravivioDeviceCommandResult result);
        public delegate void recordAction(dravivioAttribute attribute, double value, int priority);
        public delegate void settingsChangeDelagate(dravivioDeviceCommandType[] supportedCommands);

        protected static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        protected writeAction writeMethod;
        protected dravivioIBleDevice controlledDevice;
        protected settingsChangeDelagate settingChange;
        private readonly FinishCommandWithResultDelegate commandMethod;
        private readonly recordAction recordMethod;
        /// <summary>
        /// Holds the latest raw payload per characteristic, written by ReceiveData and read by
        /// WaitForCharacteristicData; every access locks this dictionary.
        /// </summary>
        private readonly Dictionary<Guid, byte[]> lastData = new Dictionary<Guid, byte[]>();
        /// <summary>
        /// These are the previous cumulative revolution counts, null until a first sample seeds
        /// them. Both the power path and the speed/cadence path write this same pair.
        /// </summary>
        private uint? lastWheelRevs, lastCrankRevs;
        /// <summary>
        /// These are the event times of those counts in device ticks. They are differenced as
        /// ushort, so a rollover past 65535 still gives the forward gap.
        /// </summary>
        private ushort lastWheelTime, lastCrankTime;

        public dravivioDeviceBLEController(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recordMethod, settingsChangeDelagate settingChange = null)
        {
            this.writeMethod = writeMethod;
            this.commandMethod = commandMethod;
            this.controlledDevice = controlledDevice;
            this.recordMethod = recordMethod;
            this.settingChange = settingChange;
        }

        /// <summary>
        /// The environment of the controlled device (rider and bike).
        /// </summary>
        protected object Settings
        {
            // This is null when the device is not a dravivioDevice, and AddWheelSpeed then falls
            // back to its default perimeter.
            get { dravivioDevice dev = controlledDevice as dravivioDevice; return dev == null ? null : dev.Settings; }
        }

        public virtual dravivioDeviceCommandType[] GetSupportedCommands()
        {
            // The base supports no commands, so StartCommand returns false for every command
            // unless a driver overrides this.
            return new dravivioDeviceCommandType[0];
        }

        /// <summary>
        /// False when the driver does not support the command; the drivers handle it after this.
        /// </summary>
        public virtual bool StartCommand(dravivioDeviceCommand cmd)
        {
            return GetSupportedCommands().Contains(cmd.CommandType);
        }

        public virtual void ReceiveData(Guid characteristic, byte[] data)
        {
            // The payload is cached before decoding, so WaitForCharacteristicData also finds
            // payloads this class does not decode.
            lock (lastData)
                lastData[characteristic] = data;

            // Bit 0 of the flags byte selects a 16-bit little-endian value at byte 1 or a single
            // byte there; for example, 0x00 0x48 gives 72 bpm.
            if (characteristic == BleApi.GUID_CHAR_HEARTRATE)
                RecordData(new[] { new dravivioAttributeValue(dravivioAttribute.HeartRate, (data[0] & 0x01) > 0 ? BitConverter.ToUInt16(data, 1) : data[1]) }, ReaderSource.Standard_sensor);
            else if (characteristic == BleApi.GUID_CHAR_POWER)
                ReceivePower(data);
            else if (characteristic == BleApi.GUID_CHAR_COMBO)
                ReceiveSpeedCadence(data);
        }

        /// <summary>
        /// Cycling power measurement: flags, power, then the optional fields the flags announce.
        /// </summary>
        private void ReceivePower(byte[] data)
        {
            ushort flags = BitConverter.ToUInt16(data, 0);
            List<dravivioAttributeValue> values = new List<dravivioAttributeValue>() { new dravivioAttributeValue(dravivioAttribute.Power, BitConverter.ToInt16(data, 2)) };
            // The optional fields after power are skipped: 1 byte of pedal balance when bit 0 is
            // set and 2 bytes of accumulated torque when bit 2 is set. For example, flags 0x30
            // keep offset 4, with wheel data at bytes 4-9 and crank data at 10-13.
            int offset = 4 + ((flags & 0x01) > 0 ? 1 : 0) + ((flags & 0x04) > 0 ? 2 : 0);
            if ((flags & 0x10) > 0)
            {
                // Wheel data is a uint32 revolution count plus a uint16 event time, here in 1/2048
                // s ticks.
                AddWheelSpeed(values, BitConverter.ToUInt32(data, offset), BitConverter.ToUInt16(data, offset + 4), 2048);
                offset += 6;
            }
            if ((flags & 0x20) > 0)
                AddCadence(values, BitConverter.ToUInt16(data, offset), BitConverter.ToUInt16(data, offset + 2));
            RecordData(values.ToArray(), ReaderSource.Standard_sensor);
        }

        /// <summary>
        /// Cycling speed and cadence measurement: wheel and crank revolutions with event times.
        /// </summary>
        private void ReceiveSpeedCadence(byte[] data)
        {
            List<dravivioAttributeValue> values = new List<dravivioAttributeValue>();
            int offset = 1;
            if ((data[0] & 0x01) > 0)
            {
                // This is the same wheel layout, but with time in 1/1024 s ticks; crank data
                // follows when bit 1 is set.
                AddWheelSpeed(values, BitConverter.ToUInt32(data, offset), BitConverter.ToUInt16(data, offset + 4), 1024);
                offset += 6;
            }
            if ((data[0] & 0x02) > 0)
                AddCadence(values, BitConverter.ToUInt16(data, offset), BitConverter.ToUInt16(data, offset + 2));
            RecordData(values.ToArray(), ReaderSource.Standard_sensor);
        }

        private void AddWheelSpeed(List<dravivioAttributeValue> values, uint revs, ushort time, double ticksPerSecond)
        {
            dravivioDeviceUserDefinedEnvironment environment = Settings as dravivioDeviceUserDefinedEnvironment;
            // The perimeter is in metres; 2.096 m is used when the settings are not a user-defined
            // environment.
            double perimeter = environment != null ? environment.Bike.Perimeter : 2.096;
            // Speed in m/s is the revolution delta × perimeter × ticks per second / tick delta;
            // for example, 2 revs over 1024 ticks at 1024/s with 2.096 m gives 4.192 m/s. An
            // unchanged event time adds nothing, which avoids a division by zero.
            if (lastWheelRevs.HasValue && time != lastWheelTime)
                values.Add(new dravivioAttributeValue(dravivioAttribute.Speed, (uint)(revs - lastWheelRevs.Value) * perimeter * ticksPerSecond / (ushort)(time - lastWheelTime)));
            lastWheelRevs = revs;
            lastWheelTime = time;
        }

        private void AddCadence(List<dravivioAttributeValue> values, ushort revs, ushort time)
        {
            // Cadence in rpm is the crank delta × 60 × 1024 / tick delta; for example, 1 rev over
            // 1024 ticks gives 60 rpm, and a time going from 65000 to 500 counts as 1036 ticks.
            if (lastCrankRevs.HasValue && time != lastCrankTime)
                values.Add(new dravivioAttributeValue(dravivioAttribute.Cadence, (ushort)(revs - lastCrankRevs.Value) * 60.0 * 1024 / (ushort)(time - lastCrankTime)));
            lastCrankRevs = revs;
            lastCrankTime = time;
        }

        public virtual void DeviceDisconnected()
        {
            lock (lastData)
                lastData.Clear();
            // The event times are left as they are; the null counts alone keep the next sample
            // from being differenced.
            lastWheelRevs = lastCrankRevs = null;
        }

        protected virtual void RecordData(dravivioAttributeValue[] values, ReaderSource source)
        {
            // Each value carries its source's enum position as the priority, so Standard_sensor
            // passes 0.
            foreach (dravivioAttributeValue value in values)
                recordMethod(value.Attribute, value.Value, (int)source);
        }

        public void FinishCommandWithResult(dravivioDeviceCommand cmd, dravivioDeviceCommandResult result)
        {
            commandMethod(cmd, result);
        }

        public void FinishCommandWithFailResult(dravivioDeviceCommand cmd, string reason)
        {
            log.Info(string.Format("Command {0} failed: {1}", cmd.CommandType, reason));
            // The reason goes only to the log; the callback receives a result constructed with
            // false.
            commandMethod(cmd, new dravivioDeviceCommandResult(false));
        }

        /// <summary>
        /// The last data of the characteristic, or null with a read requested when there is none
        /// yet; clear drops the last data first, so a fresh value is read.
        /// </summary>
        public byte[] WaitForCharacteristicData(Guid characteristic, bool clear)
        {
            byte[] data;
            // Removal and lookup happen under one lock, so a call with clear set never returns the
            // dropped payload.
            lock (lastData)
            {
                if (clear)
                    lastData.Remove(characteristic);
                if (lastData.TryGetValue(characteristic, out data))
                    return data;
            }
            // The read is requested outside the lock; once data for this characteristic reaches
            // ReceiveData, a later call returns it.
            controlledDevice.ReadCharacteristicData(characteristic);
            return null;
        }
    }
}
