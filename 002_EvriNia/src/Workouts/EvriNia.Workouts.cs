/*
 * Declares the keys workouts can be sorted by, plus the Duration and TSS choice sets, both of
 * which start with an All member.
 */
namespace EvriNia.Workouts
{
    public enum SortedBy
    {
        Name,
        Duration,
        TSS,
        Rating
    }
    public enum Duration
    {
        All,
        Half,
        One,
        Two,
        Three
    }
    public enum TSS
    {
        All,
        TwentyFive,
        Fifty,
        SeventyFive,
        Hundred,
        TwoHundred,
        TwoHundredPlus
    }
}
