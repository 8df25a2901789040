namespace EvriNia.Routes
{
    /// <summary>
    /// The orders of the activity list.
    /// </summary>
    public enum SortedBy
    {
        Date,
        TypeOfActivity,
        Duration,
        TSS
    }

    /// <summary>
    /// Lengths of a ride: under half an hour, half to one, one to two, over two hours.
    /// </summary>
    public enum Duration
    {
        All,
        Half,
        One,
        Two,
        OverTwo
    }

    /// <summary>
    /// Distances of a ride in km: under 10, 10 to 20, ... , 100 and more.
    /// </summary>
    public enum Distance
    {
        All,
        Ten,
        Twenty,
        Thirty,
        Fifty,
        SeventyFive,
        Hundred,
        AboveHundred
    }
}
