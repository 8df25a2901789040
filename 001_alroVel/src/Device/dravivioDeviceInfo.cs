using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using alroVel.Device.Trainer;

namespace alroVel.Device
{
    /// <summary>
    /// Serializable description of a found device: its id, name, the trainer it stands for and the
    /// attributes it measures.
    /// </summary>
    public abstract class dravivioDeviceInfo
    {
        public dravivioDeviceID DeviceID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The catalog trainer this device was discovered for; null for a sensor.
        /// </summary>
        public dravivioTrainerType RepresentedTrainerInfo { get; set; }

        public bool IsRemoteControl { get; set; }

        [XmlIgnore()]
        public bool IsTrainer
        {
            get { return RepresentedTrainerInfo != null; }
        }

        public List<dravivioAttribute> SupportedAttributes { get; set; } = new List<dravivioAttribute>();

        [XmlIgnore()]
        public abstract dravivioDeviceConnectionInterface ConnectionInterface { get; }

        public void AddSupportedAttributes(dravivioAttribute[] attributes)
        {
            SupportedAttributes.AddRange(attributes.Except(SupportedAttributes));
        }

        /// <summary>
        /// Id of the device in the activity statistics sent to the backend.
        /// </summary>
        public virtual string GetActivityStatisticID()
        {
            return DeviceID == null ? null : DeviceID.IDValue;
        }

        /// <summary>
        /// Protocol of the device in the activity statistics.
        /// </summary>
        public string GetActivityStatisticProtocol()
        {
            return ConnectionInterface.ToString();
        }
    }
}
