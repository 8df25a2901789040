using System;
using System.Linq;

namespace alroVel.Device.PedalData
{
    /// <summary>
    /// Collects the pedal data of the devices that provide it.
    /// </summary>
    public class dravivioDevicePedalCheck : dravivioEventRaiser, IDisposable
    {
        public delegate void PedalAdvanceDataAction(dravivioDevice device, bool isLeft, dravivioPedalDataPacket packet);

        private dravivioWeakEvent<PedalAdvanceDataAction> _OnAdvanceDataReceived;
        private readonly dravivioIPedalDataProvider[] providers;

        public dravivioDevicePedalCheck(dravivioDevice[] devices)
        {
            // Only devices that implement the interface and report support are listened to.
            providers = devices.OfType<dravivioIPedalDataProvider>().Where(p => p.SupportPedalData).ToArray();
            foreach (dravivioIPedalDataProvider provider in providers)
                provider.PedalDataReceived += Provider_PedalDataReceived;
        }

        public event PedalAdvanceDataAction OnAdvanceDataReceived
        {
            add { _OnAdvanceDataReceived += value; }
            remove { _OnAdvanceDataReceived -= value; }
        }

        private void Provider_PedalDataReceived(object sender, dravivioPedalDataPacket packet)
        {
            // The device is null when a provider isn't a dravivioDevice.
            CallEvent(_OnAdvanceDataReceived, sender as dravivioDevice, packet.IsLeft, packet);
        }

        public void Dispose()
        {
            // Detaches from every provider; until this is called, the providers keep this object
            // referenced.
            foreach (dravivioIPedalDataProvider provider in providers)
                provider.PedalDataReceived -= Provider_PedalDataReceived;
        }
    }
}
