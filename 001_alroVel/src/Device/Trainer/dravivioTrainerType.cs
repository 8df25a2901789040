using System.Xml.Serialization;

namespace alroVel.Device.Trainer
{
    /// <summary>
    /// A trainer model of the catalog.
    /// </summary>
    public class dravivioTrainerType
    {
        /// <summary>
        /// Catalog id, sent to the backend with each activity.
        /// </summary>
        public int Id { get; set; }

        public string Name { get; set; }

        [XmlIgnore()]
        public dravivioTrainerTypeClass TrainerClass { get; set; }

        public string GetFullName()
        {
            return Name;
        }

        public override string ToString()
        {
            return GetFullName();
        }
    }
}
