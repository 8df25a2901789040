namespace alroVel.Device.Trainer
{
    /// <summary>
    /// Family of trainers that one driver serves; the instances below are the only ones.
    /// </summary>
    public class dravivioTrainerTypeClass
    {
        public static readonly dravivioTrainerTypeClass ELITE_SMART1 = new dravivioTrainerTypeClass("ELITE_SMART1");
        public static readonly dravivioTrainerTypeClass ELITE_POWER1 = new dravivioTrainerTypeClass("ELITE_POWER1");
        public static readonly dravivioTrainerTypeClass BKOOL_SMART = new dravivioTrainerTypeClass("BKOOL_SMART");
        public static readonly dravivioTrainerTypeClass CYCLEOPS_POWERBEAM = new dravivioTrainerTypeClass("CYCLEOPS_POWERBEAM");
        public static readonly dravivioTrainerTypeClass CYCLEOPS_HAMMERMAGNUS = new dravivioTrainerTypeClass("CYCLEOPS_HAMMERMAGNUS");
        public static readonly dravivioTrainerTypeClass CYCLEOPS_PHANTOM5 = new dravivioTrainerTypeClass("CYCLEOPS_PHANTOM5");
        public static readonly dravivioTrainerTypeClass KINETIC_INRIDE = new dravivioTrainerTypeClass("KINETIC_INRIDE");
        public static readonly dravivioTrainerTypeClass KINETIC_SMART = new dravivioTrainerTypeClass("KINETIC_SMART");
        public static readonly dravivioTrainerTypeClass KETTLER_BLE = new dravivioTrainerTypeClass("KETTLER_BLE");
        public static readonly dravivioTrainerTypeClass TACX_SMART1 = new dravivioTrainerTypeClass("TACX_SMART1");
        public static readonly dravivioTrainerTypeClass WAHOO_SMART1 = new dravivioTrainerTypeClass("WAHOO_SMART1");
        /// <summary>A trainer without electronics: the rider's sensors measure the ride.</summary>
        public static readonly dravivioTrainerTypeClass CLASSIC_GENERAL = new dravivioTrainerTypeClass("CLASSIC_GENERAL");
        public static readonly dravivioTrainerTypeClass POWERMETER_GENERAL = new dravivioTrainerTypeClass("POWERMETER_GENERAL");

        private dravivioTrainerTypeClass(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
