namespace alroVel.Device.Settings
{
    /// <summary>
    /// Rider and bike as the trainers need them: weights in kg, wheel perimeter in m.
    /// </summary>
    public class dravivioDeviceUserDefinedEnvironment
    {
        public class dravivioEnvironmentUser
        {
            public float Weight { get; set; } = 75;
        }

        public class dravivioEnvironmentBike
        {
            public float Weight { get; set; } = 10;
            public float Perimeter { get; set; } = 2.096f;
        }

        public dravivioEnvironmentUser User { get; } = new dravivioEnvironmentUser();

        public dravivioEnvironmentBike Bike { get; } = new dravivioEnvironmentBike();
    }
}
