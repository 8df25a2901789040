namespace alroVel.Device
{
    /// <summary>
    /// The rider started or stopped pedalling.
    /// </summary>
    public class dravivioPedalingChange
    {
        public dravivioPedalingChange(bool isPedaling)
        {
            IsPedaling = isPedaling;
        }

        public bool IsPedaling { get; private set; }
    }
}
