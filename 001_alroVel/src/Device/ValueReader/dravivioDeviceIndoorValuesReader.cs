using System;
using System.Linq;
using alroVel.Device.PedalData;

namespace alroVel.Device.ValueReader
{
    /// <summary>
    /// Reads the ride's values from the user's devices: each attribute from the first device with
    /// a valid value, the trainer's resistance device first.
    /// </summary>
    public class dravivioDeviceIndoorValuesReader : dravivioEventRaiser, IDisposable
    {
        private dravivioWeakEvent<GenericValueAction<dravivioAttributeValue>> _ValueChanged;
        private readonly dravivioDevice[] devices;

        public dravivioDeviceIndoorValuesReader(dravivioDeviceMainManager mainManager, dravivioDeviceTrainer trainer)
        {
            devices = new[] { trainer.ResistanceControllerDevice }.Concat(mainManager.Devices).Where(d => d != null).Distinct().ToArray();
            foreach (dravivioDevice device in devices)
                device.NewValue += Device_NewValue;
            PedalController = new dravivioDevicePedalCheck(devices);
        }

        /// <summary>
        /// Raised with each new value that is the one the reader reads.
        /// </summary>
        public event GenericValueAction<dravivioAttributeValue> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        public dravivioDevicePedalCheck PedalController { get; private set; }

        public dravivioDeviceAttributeValue[] CurrentValues
        {
            get
            {
                return devices.SelectMany(d => d.CurrentValues).Select(v => v.Attribute).Distinct()
                    .Select(GetCurrentValueByAttribute).ToArray();
            }
        }

        /// <summary>
        /// The first valid value of the attribute, else the first one at all (null: none).
        /// </summary>
        public dravivioDeviceAttributeValue GetCurrentValueByAttribute(dravivioAttribute attribute)
        {
            dravivioDeviceAttributeValue[] values = devices.Select(d => d.GetCurrentValueByAttribute(attribute)).Where(v => v != null).ToArray();
            return values.FirstOrDefault(v => v.IsValid) ?? values.FirstOrDefault();
        }

        private void Device_NewValue(dravivioDeviceAttributeValue value)
        {
            if (GetCurrentValueByAttribute(value.Attribute) == value)
                CallEvent(_ValueChanged, value);
        }

        public void Dispose()
        {
            foreach (dravivioDevice device in devices)
                device.NewValue -= Device_NewValue;
            PedalController.Dispose();
        }
    }
}
