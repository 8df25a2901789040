/*
 * Carries a device that needs a pairing passkey together with the manager it belongs to. Both
 * properties are set only by the constructor, because their setters are private.
 */
namespace alroVel.Device.BlueGiga
{
    public class dravivioDeviceBlePairingPasskeyRequestMessage
    {
        public dravivioDeviceManager Manager
        {
            get;
            private set;
        }

        public dravivioDeviceBlueGiga Device
        {
            get;
            private set;
        }

        public dravivioDeviceBlePairingPasskeyRequestMessage(dravivioDeviceBlueGiga device, dravivioDeviceManager manager)
        {
            this.Device = device;
            this.Manager = manager;
        }
    }
}
