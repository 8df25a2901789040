/*
 * Formats a bare hex Bluetooth address as colon-separated pairs; odd-length input loses its last
 * character.
 */
using System.Linq;

namespace alroVel.Device.BLE
{
    public static class BleHelper
    {
        /// <summary>
        /// "001122AABBCC" as "00:11:22:AA:BB:CC".
        /// </summary>
        public static string BluetoothAddressToString(string address)
        {
            return string.Join(":", Enumerable.Range(0, address.Length / 2).Select(i => address.Substring(i * 2, 2)));
        }
    }
}
