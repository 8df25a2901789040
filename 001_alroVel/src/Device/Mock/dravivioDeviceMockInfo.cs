namespace alroVel.Device.Mock
{
    /// <summary>
    /// Info of the program's simulated trainer.
    /// </summary>
    public class dravivioDeviceMockInfo : dravivioDeviceInfo
    {
        public dravivioDeviceMockInfo()
        {
            DeviceID = new dravivioDeviceID() { IDValue = "MOCK" };
            Name = "Simulator";
            SupportedAttributes.AddRange(new[] { dravivioAttribute.Power, dravivioAttribute.Speed, dravivioAttribute.Cadence });
        }

        /// <summary>
        /// Power in W the simulated rider pushes when the trainer simulates a slope; negative:
        /// the default rider.
        /// </summary>
        public int Power { get; set; } = -1;

        public override dravivioDeviceConnectionInterface ConnectionInterface
        {
            get { return dravivioDeviceConnectionInterface.Mock; }
        }
    }
}
