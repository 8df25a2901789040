/*
 * Offers pedal data packets as an event, with a flag saying whether they are supported.
 */
namespace alroVel.Device.PedalData
{
    public interface dravivioIPedalDataProvider
    {
        event System.EventHandler<dravivioPedalDataPacket> PedalDataReceived;
        bool SupportPedalData { get; }
    }
}
