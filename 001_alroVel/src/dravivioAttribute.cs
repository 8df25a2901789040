namespace alroVel
{
    /// <summary>
    /// Recorded attributes. The numbers are the backend's attribute ids ("aggregateid",
    /// "atributeid"); the upper-case names are older names of the same values.
    /// </summary>
    public enum dravivioAttribute
    {
        HeartRate = 1,
        Power = 2,
        Cadence = 3,
        Speed = 4,
        /// <summary>Distance ridden, in metres.</summary>
        Dest = 5,
        GRADIENT = 6,
        PowerBalancePedal = 7,

        HEART_RATE = HeartRate,
        HR_CALC = HeartRate,
        POWER = Power,
        PWR_RAW = Power,
        CADENCE = Cadence,
        SPEED_REPORT = Speed,
        PedalBalanceLpp = PowerBalancePedal
    }
}
