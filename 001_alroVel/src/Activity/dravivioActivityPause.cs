/*
 * A pause within an activity: an integer start and a duration.
 */
namespace alroVel.Activity
{
    public class dravivioActivityPause
    {
        public int Start { get; set; }
        public double Duration { get; set; }
    }
}
