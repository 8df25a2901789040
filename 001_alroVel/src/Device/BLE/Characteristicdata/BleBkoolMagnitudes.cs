using System;

namespace alroVel.Device.BLE.Characteristicdata
{
    /// <summary>
    /// The Bkool magnitudes notification. Bkool publishes no layout: PLACEHOLDER layout (README),
    /// in the units of FE-C: speed in 0.001 m/s (bytes 0-1), cadence in rpm (byte 2), power in W
    /// (bytes 3-4), little endian.
    /// </summary>
    public class BleBkoolMagnitudes
    {
        public BleBkoolMagnitudes(byte[] data)
        {
            InstantSpeed = BitConverter.ToUInt16(data, 0) / 1000.0;
            InstantCadence = data[2];
            InstantPower = BitConverter.ToUInt16(data, 3);
        }

        /// <summary>m/s</summary>
        public double InstantSpeed { get; private set; }

        public int InstantCadence { get; private set; }

        public int InstantPower { get; private set; }
    }
}
