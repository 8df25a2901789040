using System.Linq;

namespace alroVel.Device.ValueReader
{
    /// <summary>
    /// Wraps methods for getting values fro device
    /// Main interface for reading data from connected device
    /// </summary>
    public interface dravivioIDeviceValuesProvider
    {
        /// <summary>
        /// Returns current data for all available attributes
        /// </summary>
        dravivioDeviceAttributeValue[] CurrentValues { get; }

        /// <summary>
        /// Returns current data for given attribute
        /// </summary>
        /// <param name="AttributeType"></param>
        dravivioDeviceAttributeValue GetCurrentValueByAttribute(dravivioAttribute AttributeType);

        /// <summary>
        /// Eventuje nově napocítanou hodnotu
        /// </summary>
        event dravivioDeviceAttributeValue.dravivioDeviceAttributeValueAction NewValue;
    }
}
