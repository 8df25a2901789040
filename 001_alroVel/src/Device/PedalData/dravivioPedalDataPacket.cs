namespace alroVel.Device.PedalData
{
    /// <summary>
    /// Pedal data received from a device, for the left or the right pedal.
    /// </summary>
    public class dravivioPedalDataPacket
    {
        public dravivioPedalDataPacket(bool isLeft, dravivioBlePedalDataPacket blePacket)
        {
            IsLeft = isLeft;
            BlePacket = blePacket;
        }

        public bool IsLeft { get; private set; }

        public dravivioBlePedalDataPacket BlePacket { get; private set; }
    }
}
