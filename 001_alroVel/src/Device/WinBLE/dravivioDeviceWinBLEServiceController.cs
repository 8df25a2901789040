using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using Microsoft.Win32.SafeHandles;

namespace alroVel.Device.WinBLE
{
    /// <summary>
    /// One GATT service of a paired device, opened by its SetupAPI path and used through the
    /// Windows Bluetooth GATT API (BluetoothApis.dll): its characteristics are read and written,
    /// and those that notify deliver their values to the callback given.
    /// The native structures are handled as byte buffers with their x86/x64 layouts:
    /// BTH_LE_UUID 20 bytes, BTH_LE_GATT_SERVICE 24, BTH_LE_GATT_CHARACTERISTIC 36,
    /// BTH_LE_GATT_DESCRIPTOR 32, BTH_LE_GATT_DESCRIPTOR_VALUE 80.
    /// </summary>
    public class dravivioDeviceWinBLEServiceController : IDisposable
    {
        private delegate void GattEventCallback(int eventType, IntPtr eventOutParameter, IntPtr context);

        private const int SERVICE_SIZE = 24, CHARACTERISTIC_SIZE = 36, DESCRIPTOR_SIZE = 32, DESCRIPTOR_VALUE_SIZE = 80;
        private const int CLIENT_CHARACTERISTIC_CONFIGURATION = 2;
        private const uint FLAG_NONE = 0, FLAG_FORCE_READ_FROM_DEVICE = 0x04, FLAG_WRITE_WITHOUT_RESPONSE = 0x20;
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        private readonly string servicePath;
        private readonly Action<Guid, byte[]> dataReceived;
        private readonly GattEventCallback callback;
        private SafeFileHandle handle;
        private IntPtr eventHandle = IntPtr.Zero;
        private Dictionary<Guid, byte[]> characteristics = new Dictionary<Guid, byte[]>();

        public dravivioDeviceWinBLEServiceController(string servicePath, Action<Guid, byte[]> dataReceived)
        {
            this.servicePath = servicePath;
            this.dataReceived = dataReceived;
            callback = OnValueChanged;
        }

        public bool IsInited { get; private set; }

        /// <summary>
        /// True once notifications of the service's notifying characteristics are on.
        /// </summary>
        public bool IsServiceNotifying { get; private set; }

        public bool SupportCharacteristic(Guid characteristic)
        {
            return characteristics.ContainsKey(characteristic);
        }

        /// <summary>
        /// Opens the service, lists its characteristics and turns their notifications on; on
        /// failure (device away, no Windows Bluetooth) the controller stays not inited.
        /// </summary>
        public void Init()
        {
            try
            {
                handle = CreateFile(servicePath, 0xC0000000, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
                if (handle.IsInvalid)
                    return;
                ushort count;
                byte[] service = new byte[SERVICE_SIZE];
                Check(BluetoothGATTGetServices(handle, 1, service, out count, FLAG_NONE));
                BluetoothGATTGetCharacteristics(handle, service, 0, null, out count, FLAG_NONE);
                byte[] buffer = new byte[count * CHARACTERISTIC_SIZE];
                Check(BluetoothGATTGetCharacteristics(handle, service, count, buffer, out count, FLAG_NONE));
                characteristics = Enumerable.Range(0, count).Select(i => buffer.Skip(i * CHARACTERISTIC_SIZE).Take(CHARACTERISTIC_SIZE).ToArray())
                    .ToDictionary(c => ReadUuid(c, 4));
                IsInited = true;

                byte[][] notifying = characteristics.Values.Where(c => c[33] != 0).ToArray();
                if (notifying.Length == 0)
                    return;
                foreach (byte[] c in notifying)
                    Subscribe(c);
                byte[] registration = new byte[4 + notifying.Length * CHARACTERISTIC_SIZE];
                BitConverter.GetBytes((ushort)notifying.Length).CopyTo(registration, 0);
                for (int i = 0; i < notifying.Length; i++)
                    notifying[i].CopyTo(registration, 4 + i * CHARACTERISTIC_SIZE);
                Check(BluetoothGATTRegisterEvent(handle, 0, registration, callback, IntPtr.Zero, out eventHandle, FLAG_NONE));
                IsServiceNotifying = true;
            }
            catch (Exception ex)
            {
                if (log.IsDebugEnabled) log.Debug("WIN BLE service init failed: " + servicePath, ex);
                Dispose();
            }
        }

        /// <summary>
        /// Writes the client characteristic configuration descriptor of the characteristic.
        /// </summary>
        private void Subscribe(byte[] characteristic)
        {
            ushort count;
            BluetoothGATTGetDescriptors(handle, characteristic, 0, null, out count, FLAG_NONE);
            byte[] buffer = new byte[count * DESCRIPTOR_SIZE];
            Check(BluetoothGATTGetDescriptors(handle, characteristic, count, buffer, out count, FLAG_NONE));
            for (int i = 0; i < count; i++)
            {
                byte[] descriptor = buffer.Skip(i * DESCRIPTOR_SIZE).Take(DESCRIPTOR_SIZE).ToArray();
                if (BitConverter.ToInt32(descriptor, 4) != CLIENT_CHARACTERISTIC_CONFIGURATION)
                    continue;
                byte[] value = new byte[DESCRIPTOR_VALUE_SIZE];
                BitConverter.GetBytes(CLIENT_CHARACTERISTIC_CONFIGURATION).CopyTo(value, 0);
                Array.Copy(descriptor, 8, value, 4, 20);
                value[24] = 1;
                Check(BluetoothGATTSetDescriptorValue(handle, descriptor, value, FLAG_NONE));
            }
        }

        /// <summary>
        /// The characteristic's value read from the device, or null.
        /// </summary>
        public byte[] Read(Guid characteristic)
        {
            byte[] c;
            if (!IsInited || !characteristics.TryGetValue(characteristic, out c))
                return null;
            try
            {
                ushort size;
                BluetoothGATTGetCharacteristicValue(handle, c, 0, null, out size, FLAG_FORCE_READ_FROM_DEVICE);
                byte[] value = new byte[size];
                Check(BluetoothGATTGetCharacteristicValue(handle, c, size, value, out size, FLAG_FORCE_READ_FROM_DEVICE));
                return value.Skip(4).Take(BitConverter.ToInt32(value, 0)).ToArray();
            }
            catch (Exception ex)
            {
                log.Warn("WIN BLE read failed: " + characteristic, ex);
                return null;
            }
        }

        public bool Write(Guid characteristic, byte[] data, bool withResponse)
        {
            byte[] c;
            if (!IsInited || !characteristics.TryGetValue(characteristic, out c))
                return false;
            byte[] value = new byte[Math.Max(4 + data.Length, 8)];
            BitConverter.GetBytes(data.Length).CopyTo(value, 0);
            data.CopyTo(value, 4);
            try
            {
                Check(BluetoothGATTSetCharacteristicValue(handle, c, value, 0, withResponse ? FLAG_NONE : FLAG_WRITE_WITHOUT_RESPONSE));
                return true;
            }
            catch (Exception ex)
            {
                log.Warn("WIN BLE write failed: " + characteristic, ex);
                return false;
            }
        }

        /// <summary>
        /// BLUETOOTH_GATT_VALUE_CHANGED_EVENT: the changed handle, the size, then a pointer to
        /// the value (its size, then its bytes).
        /// </summary>
        private void OnValueChanged(int eventType, IntPtr eventOutParameter, IntPtr context)
        {
            ushort changedHandle = (ushort)Marshal.ReadInt16(eventOutParameter);
            IntPtr value = Marshal.ReadIntPtr(eventOutParameter, 2 * IntPtr.Size);
            byte[] data = new byte[Marshal.ReadInt32(value)];
            Marshal.Copy(value + 4, data, 0, data.Length);
            foreach (KeyValuePair<Guid, byte[]> c in characteristics)
                if (BitConverter.ToUInt16(c.Value, 24) == changedHandle || BitConverter.ToUInt16(c.Value, 26) == changedHandle)
                    dataReceived(c.Key, data);
        }

        private static Guid ReadUuid(byte[] buffer, int offset)
        {
            return buffer[offset] != 0 ? BleApi.Sig(BitConverter.ToUInt16(buffer, offset + 4)) : new Guid(buffer.Skip(offset + 4).Take(16).ToArray());
        }

        private static void Check(int hresult)
        {
            if (hresult != 0)
                Marshal.ThrowExceptionForHR(hresult);
        }

        public void Dispose()
        {
            try
            {
                if (eventHandle != IntPtr.Zero)
                    BluetoothGATTUnregisterEvent(eventHandle, FLAG_NONE);
            }
            catch (Exception ex)
            {
                log.Debug("WIN BLE unregister failed", ex);
            }
            eventHandle = IntPtr.Zero;
            handle?.Dispose();
            IsInited = IsServiceNotifying = false;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flags, IntPtr template);

        [DllImport("BluetoothApis.dll")]
        private static extern int BluetoothGATTGetServices(SafeFileHandle device, ushort count, [Out] byte[] services, out ushort actual, uint flags);

        [DllImport("BluetoothApis.dll")]
        private static extern int BluetoothGATTGetCharacteristics(SafeFileHandle device, byte[] service, ushort count, [Out] byte[] characteristics, out ushort actual, uint flags);

        [DllImport("BluetoothApis.dll")]
        private static extern int BluetoothGATTGetDescriptors(SafeFileHandle device, byte[] characteristic, ushort count, [Out] byte[] descriptors, out ushort actual, uint flags);

        [DllImport("BluetoothApis.dll")]
        private static extern int BluetoothGATTGetCharacteristicValue(SafeFileHandle device, byte[] characteristic, uint size, [Out] byte[] value, out ushort required, uint flags);

        [DllImport("BluetoothApis.dll")]
        private static extern int BluetoothGATTSetCharacteristicValue(SafeFileHandle device, byte[] characteristic, byte[] value, ulong reliableWriteContext, uint flags);

        [DllImport("BluetoothApis.dll")]
        private static extern int BluetoothGATTSetDescriptorValue(SafeFileHandle device, byte[] descriptor, byte[] value, uint flags);

        [DllImport("BluetoothApis.dll")]
        private static extern int BluetoothGATTRegisterEvent(SafeFileHandle service, int eventType, byte[] eventParameter, GattEventCallback callback, IntPtr context, out IntPtr eventHandle, uint flags);

        [DllImport("BluetoothApis.dll")]
        private static extern int BluetoothGATTUnregisterEvent(IntPtr eventHandle, uint flags);
    }
}
