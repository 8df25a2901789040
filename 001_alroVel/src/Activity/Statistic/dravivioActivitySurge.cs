namespace alroVel.Activity.Statistic
{
    /// <summary>
    /// How often the power rose to one level (dravivioActivityStatistic.SurgeLevels).
    /// </summary>
    public class dravivioActivitySurge
    {
        public int SurgesCount { get; set; }
    }
}
