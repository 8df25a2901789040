/*
 * Sits under one BLE driver. The driver is built with the fake's Write, FinishCommandWithResult
 * and Record and with the fake itself, so what it writes or reads lands in Writes and Reads. What
 * it records becomes the fake's current values. Tests push notifications through Receive and start
 * commands through Run, which reach the driver through StartCommand.
 */
using System;
using System.Collections.Generic;
using alroVel;
using alroVel.Device;
using alroVel.Device.BLE;

namespace EvriNia.Tests.Devices
{
    /// <summary>
    /// Test double of the BLE hardware under a driver: joins the driver as the WinBLE device types
    /// do, records what the driver writes and reads, and hands it notified data.
    /// </summary>
    public class FakeBleDevice : dravivioDevice, dravivioIBleDevice
    {
        public readonly List<Tuple<Guid, byte[]>> Writes = new List<Tuple<Guid, byte[]>>();
        public readonly List<Guid> Reads = new List<Guid>();
        public readonly dravivioDeviceBLEController Driver;

        public FakeBleDevice(Func<FakeBleDevice, dravivioDeviceBLEController> createDriver)
        {
            Driver = createDriver(this);
            // The fake advertises exactly the commands the driver reports as supported.
            supportedCommands = Driver.GetSupportedCommands();
        }

        /// <summary>
        /// Every write reports success at once, and the service and wait flags are ignored. The
        /// lock pairs with the one in LastWrite, which tests poll with SpinUntil while the driver
        /// may still be writing.
        /// </summary>
        public bool Write(Guid service, Guid characteristic, byte[] data, bool waitForResult, bool completeIfNoResult)
        {
            lock (Writes)
                Writes.Add(Tuple.Create(characteristic, data));
            return true;
        }

        public void Record(dravivioAttribute attribute, double value, int priority)
        {
            RecordValue(attribute, value, priority);
        }

        public override bool StartCommand(dravivioDeviceCommand cmd)
        {
            // The driver gets the first chance, and the base handling runs only when the driver
            // returns false.
            return Driver.StartCommand(cmd) || base.StartCommand(cmd);
        }

        public dravivioDeviceCommand Run(dravivioDeviceCommandType type, object parameter = null)
        {
            dravivioDeviceCommand cmd = new dravivioDeviceCommand(type, parameter);
            cmd.StartOnDevice(this);
            return cmd;
        }

        public void Receive(Guid characteristic, params byte[] data)
        {
            Driver.ReceiveData(characteristic, data);
        }

        public double Value(dravivioAttribute attribute)
        {
            return GetCurrentValueByAttribute(attribute).Value;
        }

        public byte[] LastWrite(Guid characteristic)
        {
            lock (Writes)
                return Writes.FindLast(w => w.Item1 == characteristic)?.Item2;
        }

        public void ReadCharacteristicData(Guid characteristic) { Reads.Add(characteristic); }
        /// <summary>
        /// Direct characteristic writes report failure and are not recorded, so only Write fills
        /// Writes. Subscriptions to OnBleDataReceived are discarded.
        /// </summary>
        public bool WriteCharacteristicData(Guid characteristic, byte[] data, bool withResponse = false, bool wait = true) { return false; }
        public bool SupportCharacteristic(Guid characteristic) { return true; }
        public bool SupportService(Guid service) { return true; }
        public event CharacteristicDataEvent OnBleDataReceived { add { } remove { } }
    }
}
