using System.Collections.Generic;
using alroVel.Device.PedalData;

namespace alroVel.Activity
{
    /// <summary>
    /// The advanced pedal data of a ride, as each pedal sent it.
    /// </summary>
    public class dravivioActivityPedalData
    {
        public List<dravivioBlePedalDataPacket> Left { get; } = new List<dravivioBlePedalDataPacket>();
        public List<dravivioBlePedalDataPacket> Right { get; } = new List<dravivioBlePedalDataPacket>();

        public void Add(bool isLeft, dravivioBlePedalDataPacket packet)
        {
            (isLeft ? Left : Right).Add(packet);
        }
    }
}
