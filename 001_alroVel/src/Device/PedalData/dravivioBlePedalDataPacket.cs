namespace alroVel.Device.PedalData
{
    /// <summary>
    /// Advanced pedal data as one pedal sent it over BLE, stamped with the training time.
    /// </summary>
    public class dravivioBlePedalDataPacket
    {
        public dravivioBlePedalDataPacket(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        /// <summary>
        /// Milliseconds of training time.
        /// </summary>
        public uint ElapsedTime { get; private set; }

        public bool ElapsedTimeValid { get; private set; }

        public void SetElapsedTime(uint elapsedTime)
        {
            ElapsedTime = elapsedTime;
            ElapsedTimeValid = true;
        }
    }
}
